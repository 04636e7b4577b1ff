/*
 * Runs a minimal GameBase subclass with a single TestControl under GameRunner. It checks the
 * control's life cycle, sub-modes, button hit tests, key reading and the pixels of the drawn
 * frame. The game copies the back buffer into Frame after each draw and the control counts its own
 * calls, so tests poll those public fields through WaitUntil. Start writes the image the control
 * loads before the game starts. The last two tests use ModelControl and StorageUtil directly, with
 * no game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using GameCommon.Entity;
using GameCommonXna.Base;
using GameCommonXna.Controller;
using GameCommonXna.Entity;
using GameCommonXna.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MakeDungeon.Tests
{
	public class GameCommonXnaTests
	{
		// 一つの画面だけを持つテスト用のゲーム。描いたフレームを読み取れる
		public class TestGame : GameBase
		{
			/// <summary>
			/// Public so that tests can read them while the game runs.
			/// </summary>
			public TestControl Control;
			public Color[] Frame;
			public Model Model;

			public TestGame() : base("test", 800, 600)
			{
				WaitTime = 30;
			}

			protected override void Initialize()
			{
				base.Initialize();
				Control = new TestControl(this);
				AddControl(Control);
				SetModeMain(1);
			}

			protected override void LoadContentEx()
			{
				Model = MakeModel();
				Set3DModelParameter(Model);
			}

			/// <summary>
			/// The model is drawn after the base draw, then the back buffer is copied. The 800 ×
			/// 600 array matches the size passed to the base, and Frame gets a new array each time,
			/// so an array a test already holds is not overwritten.
			/// </summary>
			protected override void Draw(GameTime gameTime)
			{
				base.Draw(gameTime);
				if (Model != null)
				{
					Draw3DModel(Model, Vector3.Zero, new Vector3(10, 10, 10), Vector3.Zero);
				}
				Color[] data = new Color[800 * 600];
				GraphicsDevice.GetBackBufferData(data);
				Frame = data;
			}

			// 原点に置いた一辺 2 の正方形
			private Model MakeModel()
			{
				// Normals face +Z (Vector3.Backward); scaled by 10 in Draw, the square spans 20
				// units.
				VertexPositionNormalTexture[] v = {
					new VertexPositionNormalTexture(new Vector3(-1, -1, 0), Vector3.Backward, Vector2.Zero),
					new VertexPositionNormalTexture(new Vector3(-1, 1, 0), Vector3.Backward, Vector2.Zero),
					new VertexPositionNormalTexture(new Vector3(1, -1, 0), Vector3.Backward, Vector2.Zero),
					new VertexPositionNormalTexture(new Vector3(1, 1, 0), Vector3.Backward, Vector2.Zero),
				};
				VertexBuffer vb = new VertexBuffer(GraphicsDevice, typeof(VertexPositionNormalTexture), 4, BufferUsage.None);
				vb.SetData(v);
				IndexBuffer ib = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, 6, BufferUsage.None);
				// Both triangles, (0,1,2) and (2,1,3), run clockwise seen from +Z and
				// counter-clockwise seen from −Z; the model test relies on this when it moves the
				// camera behind.
				ib.SetData(new short[] { 0, 1, 2, 2, 1, 3 });
				ModelMeshPart part = new ModelMeshPart();
				part.VertexBuffer = vb;
				part.IndexBuffer = ib;
				part.NumVertices = 4;
				part.PrimitiveCount = 2;
				ModelBone bone = new ModelBone();
				bone.Index = 0;
				bone.Transform = Matrix.Identity;
				ModelMesh mesh = new ModelMesh(GraphicsDevice, new List<ModelMeshPart> { part });
				mesh.ParentBone = bone;
				// Each part gets its own BasicEffect, which Set3DModelParameter needs because it
				// casts every effect to that type.
				part.Effect = new BasicEffect(GraphicsDevice);
				Model m = new Model(GraphicsDevice, new List<ModelBone> { bone }, new List<ModelMesh> { mesh });
				m.Root = bone;
				return m;
			}
		}

		public class TestControl : AbstractControlEx
		{
			public int Initialized;
			public int Updated;
			public int Polygons;
			/// <summary>
			/// −2 means no update has run yet, distinct from −1 for no button under the mouse.
			/// </summary>
			public int ButtonId = -2;
			public int Hover = -1;
			public bool AskRedraw;
			public bool Key1;
			public bool KeyUp;
			public bool Waiting;
			public ButtonList Buttons;

			public TestControl(GameBase gb) : base(gb) { }

			protected override void Initialize()
			{
				Initialized++;
				Buttons = new ButtonList(100, 40);
				Buttons.SetButton(7, "seven", 100, 100);
				Buttons.SetButton(9, "nine", 300, 100);
				// Setting IsUpdate here asks for the first SetPolygon; after that, polygons are
				// rebuilt only when it is set again.
				IsUpdate = true;
			}

			protected override void UpdateEx(GameTime gameTime)
			{
				Updated++;
				ButtonId = GetButtonId(Buttons);
				Hover = ChangeSelectButton(Buttons, Hover);
				Waiting = !IsOverWaitTime();
				KeyUp = GameBase.IsPushKeyUp();
				Key1 = GameBase.IsPushKey1();
				// AskRedraw is consumed on the next update and sets IsUpdate once, so exactly one
				// more SetPolygon follows.
				if (AskRedraw)
				{
					AskRedraw = false;
					IsUpdate = true;
				}
			}

			protected override void SetPolygon()
			{
				Polygons++;
				SetColorRed();
				// A red 100 × 100 box in bucket 0 at (600, 400), the area the frame test checks.
				SetFillRect(600, 400, 100, 100, 0);
			}

			public override void Draw(GameTime gameTime) { }

			public override void DrawEffect(GameTime gameTime)
			{
				// DrawPolygon does not empty the bucket, so the box from the last SetPolygon is
				// drawn every frame even when nothing is rebuilt.
				DrawPolygon(0);
				SetColorWhite();
				DrawString("ダンつく", 10, 10);
				// Loads Content/img/green.png, the file Start writes, on every frame. The white
				// image takes its color from the lime draw color.
				Texture2D image = LoadImage("img", "green");
				SetColor(Color.Lime);
				DrawImage(image, 10, 400, 50, 50);
			}

			public override void DrawMessage(GameTime gameTime) { }
		}

		/// <summary>
		/// Frame is row-major and 800 wide, so pixel (x, y) sits at y × 800 + x.
		/// </summary>
		private static bool Any(Color[] frame, Rectangle r, Func<Color, bool> test)
		{
			for (int y = r.Top; y < r.Bottom; y++)
			{
				for (int x = r.Left; x < r.Right; x++)
				{
					if (test(frame[y * 800 + x]))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static GameRunner<TestGame> Start()
		{
			// 白一色の 4x4 の画像を Content/img/green.png として用意する (色は描画色で付く)
			string dir = Path.Combine(AppContext.BaseDirectory, "Content", "img");
			Directory.CreateDirectory(dir);
			using (FileStream fs = File.Create(Path.Combine(dir, "green.png")))
			{
				byte[] png = Convert.FromBase64String(
					"iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAD0lEQVR4nGP4jwQYiOMAANuQL9FuRbCyAAAAAElFTkSuQmCC");
				fs.Write(png, 0, png.Length);
			}
			GameRunner<TestGame> r = new GameRunner<TestGame>(() => new TestGame());
			// Waits until a frame has been copied and SetPolygon has run once, so every test
			// starts from a drawn frame.
			r.WaitUntil(() => r.Game.Frame != null && r.Game.Control.Polygons > 0, "first frames");
			return r;
		}

		[Fact]
		public void ControlInitializesOnceAndRedrawsOnlyWhenAsked()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (GameRunner<TestGame> r = Start())
			{
				TestControl c = r.Game.Control;
				// More than ten updates must pass with a single Initialize; then a 200 wait with
				// no new SetPolygon shows that nothing redraws unasked.
				r.WaitUntil(() => c.Updated > 10, "frames");
				Assert.Equal(1, c.Initialized);
				int before = c.Polygons;
				r.Wait(200);
				Assert.Equal(before, c.Polygons);
				c.AskRedraw = true;
				r.WaitUntil(() => c.Polygons == before + 1, "redraw");
			}
		}

		[Fact]
		public void SubModesStartAtDefaultAndSelectClears()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (GameRunner<TestGame> r = Start())
			{
				TestControl c = r.Game.Control;
				Assert.True(c.IsDefaultModeSub1st());
				// Select and Set mark a sub-mode as no longer default, and Clear returns it to
				// default; sub-mode 5 is never touched and stays default.
				c.SelectModeSub4th();
				Assert.True(c.IsSelectedModeSub4th());
				Assert.False(c.IsDefaultModeSub4th());
				c.SetModeSub3rd(3);
				Assert.Equal(3, c.GetModeSub3rd());
				Assert.True(c.IsSelectedModeSub3rd());
				c.ClearModeSub3rd();
				c.ClearModeSub4th();
				Assert.True(c.IsDefaultModeSub3rd());
				Assert.True(c.IsDefaultModeSub4th());
				Assert.True(c.IsDefaultModeSub5th());
			}
		}

		[Fact]
		public void ButtonUnderTheMouseIsFoundAndAHoverChangeRedraws()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (GameRunner<TestGame> r = Start())
			{
				TestControl c = r.Game.Control;
				// Buttons are 100 × 40 at (100, 100) and (300, 100). (350, 120) falls in id 9 at
				// list index 1, (150, 120) in id 7 at index 0, and (250, 300) in neither.
				r.Move(350, 120);
				r.WaitUntil(() => c.ButtonId == 9 && c.Hover == 1, "button 9 under the mouse ");
				int before = c.Polygons;
				r.Move(150, 120);
				r.WaitUntil(() => c.ButtonId == 7 && c.Hover == 0, "button 7 under the mouse");
				// The hover change alone must have caused at least one SetPolygon.
				Assert.True(c.Polygons > before);
				r.Move(250, 300);
				r.WaitUntil(() => c.ButtonId == -1 && c.Hover == -1, "no button");
			}
		}

		[Fact]
		public void KeysAreReadWithAndWithoutTheWait()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (GameRunner<TestGame> r = Start())
			{
				TestControl c = r.Game.Control;
				r.Move(400, 300);
				r.WaitUntil(() => !c.Waiting, "wait time over");
				// The Up key is read without starting the wait, while z (Key1) starts it.
				r.Key("Up", () => c.KeyUp);
				Assert.False(c.Waiting);
				r.Key("z", () => c.Key1);
				r.WaitUntil(() => c.Waiting, "wait after a key with wait");
			}
		}

		[Fact]
		public void FrameShowsPolygonTextImageAndModel()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (GameRunner<TestGame> r = Start())
			{
				r.Game.SetCamera(0, 0, 50, 0, 0, 0, 0, 0, 0);
				Assert.Equal(new Vector3(0, 0, 50), r.Game.GetCameraPosition());
				r.Wait(300);
				Color[] f = r.Game.Frame;
				Assert.True(Any(f, new Rectangle(600, 400, 100, 100), p => p.R > 200 && p.G < 50), "red polygon");
				Assert.True(Any(f, new Rectangle(10, 10, 80, 20), p => p.R > 200 && p.G > 200 && p.B > 200), "white text");
				// Text of size 14 at y 10 ends before y 40, so the band below must hold no bright
				// pixels.
				Assert.False(Any(f, new Rectangle(10, 40, 80, 20), p => p.R > 200), "nothing below the text");
				Assert.True(Any(f, new Rectangle(10, 400, 50, 50), p => p.G > 200 && p.R < 50), "tinted image");
				// 原点の正方形は画面の中央に映る
				Assert.True(Any(f, new Rectangle(395, 295, 10, 10), p => p.R > 50), "3-D model at the centre");
				// From z −50 the square is seen from its back, where its triangles wind
				// counter-clockwise, and the test expects them culled.
				r.Game.SetCameraPosition(0, 0, -50);
				r.Wait(300);
				Assert.False(Any(r.Game.Frame, new Rectangle(395, 295, 10, 10), p => p.R > 50), "model culled from behind");
			}
		}

		[Fact]
		public void ModelControlKeepsPositionScaleAndRotation()
		{
			ModelControl mc = new ModelControl();
			// Id 1, no model, kind 2; a model added without a scale reads back as Vector3.One.
			mc.AddModel(1, null, 2);
			mc.SetPosition(0, 1, 2, 3);
			mc.SetRotate(0, 0.5f, 0, 0);
			Assert.Equal(new Vector3(1, 2, 3), mc.GetPosition(0));
			Assert.Equal(Vector3.One, mc.GetScale(0));
			Assert.Equal(0.5f, mc.GetRotate(0).X);
			Assert.Equal(2, mc.GetKind(0));
			mc.RemoveAll();
			Assert.Equal(0, mc.GetCount());
		}

		[Fact]
		public void StorageSavesThenLoadsAndReportsErrors()
		{
			string dir = Path.Combine(Path.GetTempPath(), "md-st-" + Guid.NewGuid().ToString("N"));
			StorageUtil su = new StorageUtil();
			int saved = -1;
			// The callbacks are checked right after each call, so these Save and Load calls report
			// before returning.
			su.Save(dir, "slot", new byte[] { 1, 2, 3 }, s => saved = s);
			Assert.Equal(StorageUtil.SUCCESS, saved);

			byte[] loaded = null;
			int state = -1;
			su.Load(dir, "slot", (s, d) => { state = s; loaded = d; });
			Assert.Equal(StorageUtil.SUCCESS, state);
			Assert.Equal(new byte[] { 1, 2, 3 }, loaded);

			su.Load(dir, "missing", (s, d) => state = s);
			Assert.Equal(StorageUtil.ERROR, state);
			// A plain file where the save folder should be makes Save report ERROR.
			File.WriteAllText(Path.Combine(dir, "file"), "");
			su.Save(Path.Combine(dir, "file"), "slot", new byte[] { 1 }, s => saved = s);
			Assert.Equal(StorageUtil.ERROR, saved);
			Directory.Delete(dir, true);
		}
	}
}
