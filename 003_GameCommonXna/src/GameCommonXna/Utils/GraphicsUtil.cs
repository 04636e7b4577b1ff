/*
 * Queues 2D lines, filled quads and centred labels into 256 priority buckets, then renders one
 * bucket at a time in screen pixels through a BasicEffect. Images and text go through a
 * SpriteBatch, and 3D models go through a look-at camera held in fields. LoadContent must run
 * before any drawing, because the batch, the effect and the font are only created there. Image and
 * text calls also need a batch opened by BeginSpriteWithAlphaBlend. Text is never drawn at once:
 * DrawString and the bucket labels only queue it, and EndSprite draws the queue just before ending
 * the batch. Each queued vertex and string takes the current color when it is queued, and in this
 * class only ResetPolygonData empties the buckets.
 */
using System;
using System.Collections;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FontStashSharp;

namespace GameCommonXna.Utils
{
	// 画面・ポリゴン・画像・文字・3D モデルの描画を受け持つクラス
	public class GraphicsUtil
	{
		// 日本語を描ける TrueType フォント (Debian の fonts-ipafont-gothic)
		private const String FONT_FILE = "/usr/share/fonts/opentype/ipafont-gothic/ipag.ttf";
		/// <summary>
		/// Serves both as the font pixel size and as the text height used to centre a label
		/// vertically in SetFillRect with a message.
		/// </summary>
		private const int FONT_SIZE = 14;
		/// <summary>
		/// Equals the number of byte values, so any priority byte indexes a bucket.
		/// </summary>
		private const int PRIORITY_COUNT = 256;

		Game game;
		GraphicsDeviceManager graphics;
		SpriteBatch sprite;
		BasicEffect effect;
		DynamicSpriteFont font;
		/// <summary>
		/// Stamped onto each vertex as it is queued and used as the tint for images and text; it
		/// stays white until SetColor changes it.
		/// </summary>
		Color color = Color.White;

		/// <summary>
		/// Each bucket holds boxed VertexPositionColor values: two per line here and three per
		/// triangle in the next array.
		/// </summary>
		ArrayList[] lines = new ArrayList[PRIORITY_COUNT];
		ArrayList[] triangles = new ArrayList[PRIORITY_COUNT];
		/// <summary>
		/// Labels per bucket; DrawPolygon passes them on to the string queue below, so they reach
		/// the screen only at the next EndSprite.
		/// </summary>
		ArrayList[] texts = new ArrayList[PRIORITY_COUNT];
		// 文字は画像の上に出るよう、EndSprite でまとめて描く
		ArrayList strings = new ArrayList();

		/// <summary>
		/// The default camera sits 100 units out on +Z, looks at the origin and has no tilt.
		/// </summary>
		Vector3 cameraPosition = new Vector3(0, 0, 100);
		Vector3 cameraTarget = Vector3.Zero;
		Vector3 cameraRotate = Vector3.Zero;

		public GraphicsDeviceManager Graphics
		{
			get { return graphics; }
		}

		public GraphicsUtil(Game game)
			: this(game, 800, 600)
		{
		}

		public GraphicsUtil(Game game, int w, int h)
		{
			this.game = game;
			// The preferred sizes set next are the back buffer size the manager asks for; the
			// short constructor asks for 800 by 600.
			graphics = new GraphicsDeviceManager(game);
			graphics.PreferredBackBufferWidth = w;
			graphics.PreferredBackBufferHeight = h;
			// Puts a list in every bucket; without this the arrays hold nulls and the first Set
			// call would throw.
			ResetPolygonData();
		}

		private GraphicsDevice Device
		{
			get { return game.GraphicsDevice; }
		}

		/// <summary>
		/// Needs the game's GraphicsDevice to exist already; ReadAllBytes throws if the font file
		/// is absent, and font then stays null.
		/// </summary>
		public void LoadContent()
		{
			sprite = new SpriteBatch(Device);
			effect = new BasicEffect(Device);
			effect.VertexColorEnabled = true;
			FontSystem fs = new FontSystem();
			fs.AddFont(File.ReadAllBytes(FONT_FILE));
			font = fs.GetFont(FONT_SIZE);
		}

		public void BeginSpriteWithAlphaBlend()
		{
			sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
		}

		public void EndSprite()
		{
			// Deferred mode draws in submission order, so strings added here land after every
			// image drawn earlier in the same batch.
			foreach (TextData td in strings)
			{
				sprite.DrawString(font, td.Message, new Vector2(td.X, td.Y), td.Color);
			}
			// Clearing keeps each queued string to one frame; without it, text would pile up and
			// be drawn again at every EndSprite.
			strings.Clear();
			sprite.End();
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		#region ポリゴン
		/// <summary>
		/// Swaps in fresh lists rather than clearing the old ones. DrawPolygon leaves buckets
		/// intact, so geometry stays until this runs and must then be queued again.
		/// </summary>
		public void ResetPolygonData()
		{
			for (int i = 0; i < PRIORITY_COUNT; i++)
			{
				lines[i] = new ArrayList();
				triangles[i] = new ArrayList();
				texts[i] = new ArrayList();
			}
		}

		private VertexPositionColor Vertex(float x, float y, float z)
		{
			return new VertexPositionColor(new Vector3(x, y, z), color);
		}

		public void SetLine(float x0, float y0, float x1, float y1, byte priolity)
		{
			lines[priolity].Add(Vertex(x0, y0, 0));
			lines[priolity].Add(Vertex(x1, y1, 0));
		}

		public void SetRect(float x, float y, float w, float h, byte priolity)
		{
			// Corners run clockwise on screen from the top-left: for (10, 20, 30, 40) the loop is
			// (10,20), (40,20), (40,60), (10,60).
			SetQuadLine(x, y, x + w, y, x + w, y + h, x, y + h, priolity);
		}

		public void SetFillRect(float x, float y, float w, float h, byte priolity)
		{
			// A flat rectangle at z = 0, with the same corner order as SetRect.
			SetFillRect(x, y, 0, x + w, y, 0, x + w, y + h, 0, x, y + h, 0, priolity);
		}

		// 四点 (順に周回) で囲まれた面を塗る
		public void SetFillRect(float x0, float y0, float z0,
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			byte priolity)
		{
			// Splits the quad along the corner 0 to corner 2 diagonal into triangles (0,1,2) and
			// (0,2,3), six vertices in all; this covers the quad exactly only when it is convex.
			ArrayList t = triangles[priolity];
			t.Add(Vertex(x0, y0, z0));
			t.Add(Vertex(x1, y1, z1));
			t.Add(Vertex(x2, y2, z2));
			t.Add(Vertex(x0, y0, z0));
			t.Add(Vertex(x2, y2, z2));
			t.Add(Vertex(x3, y3, z3));
		}

		// 現在の色で箱を塗り、その中央に文字列を指定色で書く
		public void SetFillRect(String msg, Color color, float x, float y, float w, float h, byte priolity)
		{
			// The box uses the current color and the label uses the passed one. The label is
			// centred on x + w / 2 with its top at y + (h − 14) / 2, so a box 40 high puts the
			// text 13 below y.
			SetFillRect(x, y, w, h, priolity);
			texts[priolity].Add(new TextData(msg, color, x + w / 2, y + (h - FONT_SIZE) / 2));
		}

		// (x, y) から高さ h の辺と (ix, iy) から高さ ih の辺を結ぶ四角形
		public void SetRect2(float x, float y, float h,
			float ix, float iy, float ih, byte priolity)
		{
			// Corner order (x, y), (ix, iy), (ix, iy + ih), (x, y + h) joins the top ends of the
			// two edges, then the bottom ends.
			SetQuadLine(x, y, ix, iy, ix, iy + ih, x, y + h, priolity);
		}

		public void SetFillRect2(float x, float y, float h,
			float ix, float iy, float ih, byte priolity)
		{
			SetFillRect(x, y, 0, ix, iy, 0, ix, iy + ih, 0, x, y + h, 0, priolity);
		}

		// (x, y) を中心とした幅 w 高さ h の四角形
		public void SetRect3(float x, float y, float w, float h, byte priolity)
		{
			// Converts centre to top-left: centre (100, 100) with w 20 and h 10 starts at (90,
			// 95).
			SetRect(x - w / 2, y - h / 2, w, h, priolity);
		}

		public void SetFillRect3(float x, float y, float w, float h, byte priolity)
		{
			SetFillRect(x - w / 2, y - h / 2, w, h, priolity);
		}

		/// <summary>
		/// Adds four segments, eight vertices in all, closing back on the first corner.
		/// </summary>
		private void SetQuadLine(float x0, float y0, float x1, float y1,
			float x2, float y2, float x3, float y3, byte priolity)
		{
			SetLine(x0, y0, x1, y1, priolity);
			SetLine(x1, y1, x2, y2, priolity);
			SetLine(x2, y2, x3, y3, priolity);
			SetLine(x3, y3, x0, y0, priolity);
		}

		public void DrawPolygon(byte priolity)
		{
			Viewport vp = Device.Viewport;
			effect.World = Matrix.Identity;
			effect.View = Matrix.Identity;
			// Top at 0 and bottom at the viewport height map vertex coordinates straight to
			// pixels, with y growing downward; z must stay within −1 to 1, which the z = 0 shapes
			// do.
			effect.Projection = Matrix.CreateOrthographicOffCenter(0, vp.Width, vp.Height, 0, -1, 1);
			effect.LightingEnabled = false;
			effect.TextureEnabled = false;
			effect.VertexColorEnabled = true;
			// With depth off, bucket contents draw in queue order; with culling off, quads show
			// whatever their winding.
			Device.BlendState = BlendState.AlphaBlend;
			Device.DepthStencilState = DepthStencilState.None;
			Device.RasterizerState = RasterizerState.CullNone;
			// Applies the first pass so the matrices and vertex colors set above take effect
			// before the draw calls.
			effect.CurrentTechnique.Passes[0].Apply();
			// Fills go first, so outlines in the same bucket draw on top of them.
			DrawUser(PrimitiveType.TriangleList, triangles[priolity], 3);
			DrawUser(PrimitiveType.LineList, lines[priolity], 2);
			foreach (TextData td in texts[priolity])
			{
				// DrawString stamps the field color, so the field is swapped for the label's color
				// and restored afterwards.
				Color c = color;
				color = td.Color;
				DrawStringAlignMiddle(td.Message, (int)td.X, (int)td.Y);
				color = c;
			}
		}

		private void DrawUser(PrimitiveType type, ArrayList list, int perPrimitive)
		{
			// An empty bucket issues no draw call at all.
			if (list.Count == 0)
			{
				return;
			}
			// Unboxes into a typed array. The primitive count is vertices divided by perPrimitive,
			// so 12 line vertices give 6 lines.
			VertexPositionColor[] v = (VertexPositionColor[])list.ToArray(typeof(VertexPositionColor));
			Device.DrawUserPrimitives(type, v, 0, v.Length / perPrimitive);
		}

		/// <summary>
		/// Immutable record of one queued text: message, color and position, which is the top-left
		/// for strings and the centre for bucket labels.
		/// </summary>
		private class TextData
		{
			String message;
			Color color;
			float x;
			float y;

			public String Message { get { return message; } }
			public Color Color { get { return color; } }
			public float X { get { return x; } }
			public float Y { get { return y; } }

			public TextData(String message, Color color, float x, float y)
			{
				this.message = message;
				this.color = color;
				this.x = x;
				this.y = y;
			}
		}
		#endregion

		#region 画像
		// Content 以下の PNG を実行時に読み込む (name は XNA 流の dir\name)
		public Texture2D LoadImage(String name)
		{
			// Backslashes become slashes and .png is appended under the content root, so
			// "img\green" becomes <RootDirectory>/img/green.png.
			String path = Path.Combine(game.Content.RootDirectory, name.Replace('\\', '/') + ".png");
			// Reads the file and creates a new texture on every call.
			return Texture2D.FromFile(Device, path);
		}

		public void DrawImage(Texture2D image, float x, float y, float w, float h,
			float sx, float sy, float sw, float sh)
		{
			// Both the destination and source rectangles truncate their coordinates to int; the
			// image is tinted with the current color and needs an open batch.
			sprite.Draw(image, new Rectangle((int)x, (int)y, (int)w, (int)h),
				new Rectangle((int)sx, (int)sy, (int)sw, (int)sh), color);
		}

		public void DrawImage(Texture2D image, float x, float y)
		{
			sprite.Draw(image, new Vector2(x, y), color);
		}

		public void DrawImage(Texture2D image, float x, float y, float w, float h)
		{
			sprite.Draw(image, new Rectangle((int)x, (int)y, (int)w, (int)h), color);
		}
		#endregion

		#region 文字
		public void DrawString(String str, int x, int y)
		{
			// Only queues the text with the current color; EndSprite draws it.
			strings.Add(new TextData(str, color, x, y));
		}

		public void DrawStringAlignRight(String str, int x, int y)
		{
			// x is the right edge: with a measured width of 42.6 at x = 200, the text starts at
			// 158.
			DrawString(str, x - (int)font.MeasureString(str).X, y);
		}

		public void DrawStringAlignMiddle(String str, int x, int y)
		{
			// x is the centre and half the measured width is truncated, so a width of 43 at x =
			// 200 starts at 179.
			DrawString(str, x - (int)(font.MeasureString(str).X / 2), y);
		}
		#endregion

		#region 3D
		/// <summary>
		/// The foreach casts each effect to BasicEffect, so a mesh with any other effect type
		/// throws. Per-pixel default lighting is switched on once per model here.
		/// </summary>
		public void Set3DModelParameter(Model model)
		{
			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (BasicEffect be in mesh.Effects)
				{
					be.EnableDefaultLighting();
					be.PreferPerPixelLighting = true;
				}
			}
		}

		public void Draw3DModel(Model model, Vector3 position, Vector3 scale, Vector3 rotate)
		{
			// Absolute bone transforms place every mesh relative to the model root.
			Matrix[] transforms = new Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(transforms);
			// Row-vector order applies scale first, then yaw about Y, pitch about X and roll about
			// Z, then the move to position.
			Matrix world = Matrix.CreateScale(scale)
				* Matrix.CreateFromYawPitchRoll(rotate.Y, rotate.X, rotate.Z)
				* Matrix.CreateTranslation(position);
			Matrix view = GetViewMatrix();
			// 45° field of view at the viewport aspect ratio; geometry nearer than 1 or farther
			// than 10000 units is clipped.
			Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
				Device.Viewport.AspectRatio, 1f, 10000f);
			// Turns depth testing back on, since DrawPolygon switches it off.
			Device.DepthStencilState = DepthStencilState.Default;
			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (BasicEffect be in mesh.Effects)
				{
					// The bone transform comes first, then the model's world matrix.
					be.World = transforms[mesh.ParentBone.Index] * world;
					be.View = view;
					be.Projection = projection;
				}
				mesh.Draw();
			}
		}

		// カメラの回転は上方向ベクトルの向きに効く
		private Matrix GetViewMatrix()
		{
			Vector3 up = Vector3.Transform(Vector3.Up,
				Matrix.CreateFromYawPitchRoll(cameraRotate.Y, cameraRotate.X, cameraRotate.Z));
			// Position and target are used as set; the rotation changes nothing but the up vector.
			return Matrix.CreateLookAt(cameraPosition, cameraTarget, up);
		}

		public void SetCamera(float pX, float pY, float pZ,
			float tX, float tY, float tZ,
			float rX, float rY, float rZ)
		{
			SetCameraPosition(pX, pY, pZ);
			SetCameraTarget(tX, tY, tZ);
			SetCameraRotate(rX, rY, rZ);
		}

		public Vector3 GetCameraPosition()
		{
			return cameraPosition;
		}

		public Vector3 GetCameraTarget()
		{
			return cameraTarget;
		}

		public Vector3 GetCameraRotate()
		{
			return cameraRotate;
		}

		public void SetCameraPosition(float x, float y, float z)
		{
			cameraPosition = new Vector3(x, y, z);
		}

		public void SetCameraTarget(float x, float y, float z)
		{
			cameraTarget = new Vector3(x, y, z);
		}

		public void SetCameraRotate(float x, float y, float z)
		{
			cameraRotate = new Vector3(x, y, z);
		}
		#endregion
	}
}
