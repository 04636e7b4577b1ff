/*
 * Abstract XNA game shell that owns the graphics, input, file and audio helpers and runs a list of
 * screen controls. Each frame, Update and Draw forward to the control selected by modeMain, a
 * 1-based index into the controls added through AddControl; mode 0 runs no control and draws only
 * a black clear. Update also counts frames in gameCount, which drives the wait timer. Input checks
 * reset the timer's start on a press, and IsOverWaitTime reports when waitTime frames have passed
 * since then. Most other public methods hand their arguments straight to the graphics, input, file
 * or sound helper.
 */
using System;
using System.Collections;

using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameCommon.Utils;
using GameCommonXna.Controller;
using GameCommonXna.Entity.Controller;
using GameCommonXna.Utils;

namespace GameCommonXna.Base
{
	public abstract class GameBase : Game
	{
		/// <summary>
		/// Cache of loaded textures keyed by file name only, filled by LoadImage(dir, name).
		/// </summary>
		ImageControl imgCtrl;
		/// <summary>
		/// Screen controls in the order added; mode n uses element n-1. Stays null until the first
		/// AddControl call.
		/// </summary>
		ArrayList controls;

		/// <summary>
		/// Remappable action keys. InitKey sets their defaults, and the public properties below can
		/// override them at any time.
		/// </summary>
		Keys key1;
		Keys key2;
		Keys key3;
		Keys key4;
		Keys key5;
		Keys key6;
		Keys keyRB;
		Keys keyLB;

		Keys keyUp;
		Keys keyDown;
		Keys keyRight;
		Keys keyLeft;

		GraphicsUtil gu;
		InputUtil iu;
		IOUtils iou;
		/// <summary>
		/// Music and effect players. Both are null until SetPlayerBGM or SetPlayerSE runs, so the
		/// play and volume methods below need them set first.
		/// </summary>
		Player bgm;
		Player se;

		/// <summary>
		/// 0 means no active control; any other value n selects controls[n-1].
		/// </summary>
		byte modeMain  = 0;

		/// <summary>
		/// waitTime is counted in frames, startGameCount holds the gameCount at the last wait
		/// reset, and gameCount rises by one per Update.
		/// </summary>
		int waitTime = 0;
		int startGameCount = 0;
		int gameCount = 0;

		abstract protected void LoadContentEx();

		public Keys Key1
		{
			set { key1 = value; }
			get { return key1; }
		}
		public Keys Key2
		{
			set { key2 = value; }
			get { return key2; }
		}
		public Keys Key3
		{
			set { key3 = value; }
			get { return key3; }
		}
		public Keys Key4
		{
			set { key4 = value; }
			get { return key4; }
		}
		public Keys Key5
		{
			set { key5 = value; }
			get { return key5; }
		}
		public Keys Key6
		{
			set { key6 = value; }
			get { return key6; }
		}
		public Keys KeyRB
		{
			set { keyRB = value; }
			get { return keyRB; }
		}
		public Keys KeyLB
		{
			set { keyLB = value; }
			get { return keyLB; }
		}

		public Keys KeyUp
		{
			set { keyUp = value; }
			get { return keyUp; }
		}
		public Keys KeyDown
		{
			set { keyDown = value; }
			get { return keyDown; }
		}
		public Keys KeyRight
		{
			set { keyRight = value; }
			get { return keyRight; }
		}
		public Keys KeyLeft
		{
			set { keyLeft = value; }
			get { return keyLeft; }
		}

		/// <summary>
		/// Write-only. Sets how many frames IsOverWaitTime waits after the last reset.
		/// </summary>
		protected int WaitTime { set { waitTime = value; } }

		public GameBase()
			: base()
		{
			this.gu = new GraphicsUtil(this);
			Init();
		}

		public GameBase(String title, int w, int h)
		{
			Window.Title = title;
			this.gu = new GraphicsUtil(this, w, h);
			Init();
		}

		private void Init()
		{
			this.iu = new InputUtil(this);
			this.iou = new IOUtils();
			// Asset names passed to Content.Load resolve under this folder.
			this.Content.RootDirectory = "Content";

			imgCtrl = new ImageControl();

			InitKey();
		}

		protected void SetPlayerBGM(String path, String fileName)
		{
			bgm = new Player(path, fileName);
		}

		protected void SetPlayerSE(String path, String fileName)
		{
			se = new Player(path, fileName);
		}

		private void InitKey()
		{
			key1 = Keys.Z;
			key2 = Keys.X;
			key3 = Keys.A;
			key4 = Keys.S;
			key5 = Keys.D;
			key6 = Keys.C;

			keyDown = Keys.Down;
			keyLeft = Keys.Left;
			keyRight = Keys.Right;
			keyUp = Keys.Up;

			keyLB = Keys.Q;
			keyRB = Keys.W;
		}

		/// <summary>
		/// Loads the graphics helper's content first, then calls the subclass hook, so
		/// LoadContentEx runs after the helper is ready.
		/// </summary>
		protected override void LoadContent()
		{
			gu.LoadContent();
			LoadContentEx();
		}

		protected override void UnloadContent()
		{
		}

		protected override void Update(GameTime gameTime)
		{
			// The active control runs only when a mode is set. A mode above the number of added
			// controls, or no control added at all, makes GetControl throw.
			if (modeMain > 0)
			{
				this.GetControl().Update(gameTime);
			}

			// Counted every frame, even in mode 0, so wait timing keeps advancing.
			gameCount++;

			if (bgm != null)
			{
				// Lets the music player advance its audio engine and restart a finished track.
				bgm.Update();
			}

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

			if (modeMain > 0)
			{
				// Three separate alpha-blended batches, so effects draw over the main scene and
				// messages draw over both.
				this.gu.BeginSpriteWithAlphaBlend();

				this.GetControl().Draw(gameTime);
				gu.EndSprite();

				gu.BeginSpriteWithAlphaBlend();
				this.GetControl().DrawEffect(gameTime);
				gu.EndSprite();

				gu.BeginSpriteWithAlphaBlend();
				this.GetControl().DrawMessage(gameTime);
				gu.EndSprite();

			}

			base.Draw(gameTime);
		}

		protected void AddControl(AbstractControlEx ace)
		{
			if (controls == null)
			{
				controls = new ArrayList();
			}

			controls.Add(ace);
		}

		protected AbstractControlEx GetControl()
		{
			return GetControl(modeMain);
		}

		protected AbstractControlEx GetControl(int mode)
		{
			// Mode is 1-based; mode 0 or below would index before the start of the list.
			return (AbstractControlEx)controls[mode-1];
		}

		public void UpdateStartWaitTime()
		{
			startGameCount = gameCount;
		}

		public bool IsOverWaitTime()
		{
			// Example: a reset at gameCount 100 with waitTime 10 gives false for counts 100
			// through 109 and true from 110 on.
			if (startGameCount + waitTime > gameCount)
			{
				return false;
			}
			return true;
		}

		public int GetRandomNumber()
		{
			// Both counters rise by one, so their difference, and with it IsOverWaitTime's answer,
			// is unchanged by drawing a random number.
			startGameCount++;
			// Passes the current gameCount and then advances it, so consecutive calls use
			// different arguments. Integer division by 10 truncates the result.
			return RandomUtil.GetRandomNumber(gameCount++) / 10;
		}

		public void SetModeMain(byte mode)
		{
			this.modeMain = mode;
		}

		public byte GetModeMain()
		{
			return this.modeMain;
		}

		/// <summary>
		/// Action keys reset the wait timer whenever they are found down, and they report true on
		/// every call while held, not only on the first press.
		/// </summary>
		public bool IsPushKey1()
		{
			return iu.IsPushKeyWithWait(key1);
		}

		public bool IsPushKey2()
		{
			return iu.IsPushKeyWithWait(key2);
		}

		public bool IsPushKey3()
		{
			return iu.IsPushKeyWithWait(key3);
		}

		public bool IsPushKey4()
		{
			return iu.IsPushKeyWithWait(key4);
		}

		public bool IsPushKey5()
		{
			return iu.IsPushKeyWithWait(key5);
		}

		public bool IsPushKey6()
		{
			return iu.IsPushKeyWithWait(key6);
		}

		public bool IsPushKeyRB()
		{
			return iu.IsPushKeyWithWait(keyRB);
		}

		public bool IsPushKeyLB()
		{
			return iu.IsPushKeyWithWait(keyLB);
		}

		/// <summary>
		/// These direction checks only poll. The WithWait versions below also reset the wait timer
		/// on a press.
		/// </summary>
		public bool IsPushKeyUp()
		{
			return iu.IsPushKey(keyUp);
		}

		public bool IsPushKeyDown()
		{
			return iu.IsPushKey(keyDown);
		}

		public bool IsPushKeyRight()
		{
			return iu.IsPushKey(keyRight);
		}

		public bool IsPushKeyLeft()
		{
			return iu.IsPushKey(keyLeft);
		}

		public bool IsPushKeyUpWithWait()
		{
			return iu.IsPushKeyWithWait(keyUp);
		}

		public bool IsPushKeyDownWithWait()
		{
			return iu.IsPushKeyWithWait(keyDown);
		}

		public bool IsPushKeyRightWithWait()
		{
			return iu.IsPushKeyWithWait(keyRight);
		}

		public bool IsPushKeyLeftWithWait()
		{
			return iu.IsPushKeyWithWait(keyLeft);
		}

		public bool IsPushKeyWithWait(Keys key)
		{
			return iu.IsPushKeyWithWait(key);
		}

		public bool IsPushKey(Keys key)
		{
			return iu.IsPushKey(key);
		}

		/// <summary>
		/// Mouse clicks also reset the wait timer when pressed.
		/// </summary>
		public bool IsClickLB()
		{
			return iu.IsClickLB();
		}

		public bool IsClickRB()
		{
			return iu.IsClickRB();
		}

		public int GetMouseX()
		{
			return iu.GetMouseX();
		}

		public int GetMouseY()
		{
			return iu.GetMouseY();
		}

		protected GraphicsDeviceManager GetGraphicsDeviceManager()
		{
			return gu.Graphics;
		}

		public void SetColor(Color color)
		{
			gu.SetColor(color);
		}

		public void SetLine(float x0, float y0, float x1, float y1, byte priolity)
		{
			gu.SetLine(x0, y0, x1, y1, priolity);
		}

		public void SetRect(float x, float y, float w, float h, byte priolity)
		{
			gu.SetRect(x, y, w, h, priolity);
		}

		public void SetFillRect(float x, float y, float w, float h, byte priolity)
		{
			gu.SetFillRect(x, y, w, h, priolity);
		}

		public void SetFillRect(float x0, float y0, float z0,
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			byte priolity)
		{
			gu.SetFillRect(x0, y0, z0, x1, y1, z1, x2, y2, z2, x3, y3, z3, priolity);
		}

		public void SetFillRect(String msg, Color color, float x, float y, float w, float h, byte priolity)
		{
			gu.SetFillRect(msg, color, x, y, w, h, priolity);
		}

		public void SetRect2(float x, float y, float h,
			float ix, float iy, float ih, byte priolity)
		{
			gu.SetRect2(x, y, h, ix, iy, ih, priolity);
		}

		public void SetFillRect2(float x, float y, float h,
			float ix, float iy, float ih, byte priolity)
		{
			gu.SetFillRect2(x, y, h, ix, iy, ih, priolity);
		}

		public void SetRect3(float x, float y, float w, float h, byte priolity)
		{
			gu.SetRect3(x, y, w, h, priolity);
		}

		public void SetFillRect3(float x, float y, float w, float h, byte priolity)
		{
			gu.SetFillRect3(x, y, w, h, priolity);
		}

		public void ResetPolygonData()
		{
			gu.ResetPolygonData();
		}

		public void Set3DModelParameter(Model model)
		{
			gu.Set3DModelParameter(model);
		}

		public Texture2D LoadImage(String name)
		{
			return gu.LoadImage(name);
		}

		public Texture2D LoadImage(String dir, String name)
		{
			// A null or empty name yields null without touching the cache.
			if ((name == null) || (name == "")){
				return null;
			}
			// Cached by name alone, so the same name under a different dir returns the texture
			// loaded first.
			if (!imgCtrl.IsExist(name))
			{
				// Joins dir and name with a backslash and loads through the single-argument
				// overload.
				imgCtrl.AddImage(name, LoadImage(dir + @"\" + name));
			}
			return imgCtrl.GetImage(name);
		}

		public Model LoadModel(String dir, String name)
		{
			// Not cached here; the call goes straight to the content manager.
			return this.Content.Load<Model>(dir + @"\" + name);
		}

		public void DrawString(String str, int x, int y)
		{
			gu.DrawString(str, x, y);
		}

		public void DrawStringRight(String str, int x, int y)
		{
			gu.DrawStringAlignRight(str, x, y);
		}

		public void DrawStringMiddle(String str, int x, int y)
		{
			gu.DrawStringAlignMiddle(str, x, y);
		}

		public void DrawPolygon(byte priolity)
		{
			gu.DrawPolygon(priolity);
		}

		public void DrawImage(Texture2D image, float x, float y, float w, float h,
			float sx, float sy, float sw, float sh)
		{
			gu.DrawImage(image, x, y, w, h, sx, sy, sw, sh);
		}

		public void DrawImage(Texture2D image, float x, float y)
		{
			gu.DrawImage(image, x, y);
		}

		public void DrawImage(Texture2D image, float x, float y, float w, float h)
		{
			gu.DrawImage(image, x, y, w, h);
		}

		public void Draw3DModel(Model model,
			Vector3 position, Vector3 scale, Vector3 rotate)
		{
			gu.Draw3DModel(model, position, scale, rotate);
		}

		public void SetCamera(float pX, float pY, float pZ,
			float tX, float tY, float tZ,
			float rX, float rY, float rZ)
		{
			gu.SetCamera(pX, pY, pZ, tX, tY, tZ, rX, rY, rZ);
		}

		public Vector3 GetCameraPosition()
		{
			return gu.GetCameraPosition();
		}

		public Vector3 GetCameraTarget()
		{
			return gu.GetCameraTarget();
		}

		public Vector3 GetCameraRotate()
		{
			return gu.GetCameraRotate();
		}

		public void SetCameraPosition(float x, float y, float z)
		{
			gu.SetCameraPosition(x, y, z);
		}

		public void SetCameraTarget(float x, float y, float z)
		{
			gu.SetCameraTarget(x, y, z);
		}

		public void SetCameraRotate(float x, float y, float z)
		{
			gu.SetCameraRotate(x, y, z);
		}

		// for FileRead
		protected ArrayList GetLineString(String fileName)
		{
			return iou.GetLineString(fileName);
		}

		protected String GetFirstLineString(String fileName)
		{
			return iou.GetFirstLineString(fileName);
		}

		// for FileWrite
		protected void WriteFile(String fileName, ArrayList al)
		{
			iou.WriteFile(fileName, al);
		}

		public void PlayBGM(String name)
		{
			// Throws if SetPlayerBGM has not been called.
			bgm.PlayBGM(name);
		}

		public void SetVolumeBGM(float value)
		{
			bgm.SetVolume(value);
		}

		public void StopBGM()
		{
			bgm.StopBGM();
		}

		public void PlaySE(String name)
		{
			// Throws if SetPlayerSE has not been called.
			se.PlaySE(name);
		}

		public void SetVolumeSE(float value)
		{
			se.SetVolume(value);
		}
	}
}
