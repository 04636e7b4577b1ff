/*
 * Base class for screen controllers, shared by subclasses such as ControlMain. Update runs
 * Initialize once on the first call, then the subclass's UpdateEx. If UpdatePolygon was called
 * since the last rebuild, it clears GameBase's polygon data and calls SetPolygon to rebuild it. It
 * keeps a five-level sub-mode stack as bytes, with 0 meaning unselected. It also provides mouse
 * hit tests against a ButtonList, plus thin drawing, input and sound wrappers that forward to
 * GameBase.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameCommon.Entity;
using GameCommonXna.Base;

namespace GameCommonXna.Controller
{
	// 画面ごとのコントローラの基底クラス
	// サブモードは 5 段階で、0 は未選択を表す
	public abstract class AbstractControlEx
	{
		/// <summary>
		/// Value written by the Select methods. The IsSelected checks accept any nonzero byte, so
		/// command ids stored through the Set methods also count as selected.
		/// </summary>
		private const byte SELECTED = 1;

		private GameBase gameBase;
		private bool isInitialized;
		private bool isUpdate;
		/// <summary>
		/// Index 0 to 4 holds sub-mode levels 1 to 5. Unset levels start at 0.
		/// </summary>
		private byte[] modeSub = new byte[5];

		protected GameBase GameBase
		{
			get { return gameBase; }
		}

		protected bool IsUpdate
		{
			// Write-only; setting it true is the same as calling UpdatePolygon.
			set { isUpdate = value; }
		}

		public AbstractControlEx(GameBase gameBase)
		{
			this.gameBase = gameBase;
		}

		abstract protected void Initialize();
		abstract protected void UpdateEx(GameTime gameTime);
		abstract protected void SetPolygon();
		abstract public void Draw(GameTime gameTime);
		abstract public void DrawEffect(GameTime gameTime);
		abstract public void DrawMessage(GameTime gameTime);

		// 毎フレーム GameBase から呼ばれる
		public void Update(GameTime gameTime)
		{
			// Initialization is lazy, on the first Update, not in the constructor, so subclass
			// fields are already set up when Initialize runs.
			if (!isInitialized)
			{
				isInitialized = true;
				Initialize();
			}
			UpdateEx(gameTime);
			if (isUpdate)
			{
				// The flag is cleared before SetPolygon runs. A redraw requested inside SetPolygon
				// therefore causes another rebuild on the next frame.
				isUpdate = false;
				ResetPolygonData();
				SetPolygon();
			}
		}

		protected void UpdatePolygon()
		{
			// Only sets a flag. Any number of calls in one frame lead to a single rebuild at the
			// end of Update.
			isUpdate = true;
		}

		#region サブモード
		public byte GetModeSub1st() { return modeSub[0]; }
		public byte GetModeSub2nd() { return modeSub[1]; }
		public byte GetModeSub3rd() { return modeSub[2]; }

		public void SetModeSub1st(byte mode) { modeSub[0] = mode; }
		public void SetModeSub2nd(byte mode) { modeSub[1] = mode; }
		public void SetModeSub3rd(byte mode) { modeSub[2] = mode; }

		public void SelectModeSub1st() { modeSub[0] = SELECTED; }
		public void SelectModeSub3rd() { modeSub[2] = SELECTED; }
		public void SelectModeSub4th() { modeSub[3] = SELECTED; }

		public void ClearModeSub1st() { modeSub[0] = 0; }
		public void ClearModeSub2nd() { modeSub[1] = 0; }
		public void ClearModeSub3rd() { modeSub[2] = 0; }
		public void ClearModeSub4th() { modeSub[3] = 0; }
		public void ClearModeSub5th() { modeSub[4] = 0; }

		public bool IsDefaultModeSub1st() { return modeSub[0] == 0; }
		public bool IsDefaultModeSub2nd() { return modeSub[1] == 0; }
		public bool IsDefaultModeSub3rd() { return modeSub[2] == 0; }
		public bool IsDefaultModeSub4th() { return modeSub[3] == 0; }
		public bool IsDefaultModeSub5th() { return modeSub[4] == 0; }

		public bool IsSelectedModeSub1st() { return modeSub[0] != 0; }
		public bool IsSelectedModeSub3rd() { return modeSub[2] != 0; }
		public bool IsSelectedModeSub4th() { return modeSub[3] != 0; }
		#endregion

		#region ボタン
		// マウスの下にあるボタンのインデックス、なければ -1
		private int GetButtonIndex(ButtonList bl)
		{
			int x = GetMouseX();
			int y = GetMouseY();
			// Edges are excluded by strict comparisons, and the first button in list order wins
			// when buttons overlap.
			for (int i = 0; i < bl.GetCount(); i++)
			{
				if ((bl.GetX(i) < x) && (bl.GetX(i) + bl.GetWidth(i) > x) &&
					(bl.GetY(i) < y) && (bl.GetY(i) + bl.GetHeight(i) > y))
				{
					return i;
				}
			}
			return -1;
		}

		// マウスの下にあるボタンの id、なければ -1
		protected int GetButtonId(ButtonList bl)
		{
			int index = GetButtonIndex(bl);
			// Converts the hit index into the button's stored id, keeping -1 for no hit.
			return index == -1 ? -1 : bl.GetId(index);
		}

		// マウスの下のボタンが変わったら再描画する
		protected int ChangeSelectButton(ButtonList bl, int before)
		{
			// Compares and returns the index, not the id, so callers must store indices for this
			// comparison.
			int index = GetButtonIndex(bl);
			if (index != before)
			{
				UpdatePolygon();
			}
			return index;
		}
		#endregion

		#region 描画
		protected void ResetPolygonData() { gameBase.ResetPolygonData(); }

		protected void SetColor(Color color) { gameBase.SetColor(color); }
		protected void SetColor(byte r, byte g, byte b) { gameBase.SetColor(new Color(r, g, b)); }
		protected void SetColorBlack() { SetColor(Color.Black); }
		protected void SetColorWhite() { SetColor(Color.White); }
		protected void SetColorGray() { SetColor(Color.Gray); }
		protected void SetColorRed() { SetColor(Color.Red); }
		protected void SetColorBlue() { SetColor(Color.Blue); }
		protected void SetColorGreen() { SetColor(Color.Green); }
		protected void SetColorYellow() { SetColor(Color.Yellow); }

		// 半透明の黒で塗り、白枠で囲んだ箱
		protected void SetBox(float x, float y, float w, float h, byte priolity)
		{
			// Fills with black at alpha 192 of 255, then outlines in white. The current color is
			// left white after the call.
			SetColor(new Color(0, 0, 0, 192));
			SetFillRect(x, y, w, h, priolity);
			SetColorWhite();
			SetRect(x, y, w, h, priolity);
		}

		protected void SetLine(float x0, float y0, float x1, float y1, byte priolity)
		{
			gameBase.SetLine(x0, y0, x1, y1, priolity);
		}

		protected void SetRect(float x, float y, float w, float h, byte priolity)
		{
			gameBase.SetRect(x, y, w, h, priolity);
		}

		protected void SetFillRect(float x, float y, float w, float h, byte priolity)
		{
			gameBase.SetFillRect(x, y, w, h, priolity);
		}

		protected void SetFillRect(String msg, Color color, float x, float y, float w, float h, byte priolity)
		{
			gameBase.SetFillRect(msg, color, x, y, w, h, priolity);
		}

		protected void DrawPolygon(byte priolity) { gameBase.DrawPolygon(priolity); }

		protected Texture2D LoadImage(String dir, String name) { return gameBase.LoadImage(dir, name); }

		protected void DrawImage(Texture2D image, float x, float y)
		{
			gameBase.DrawImage(image, x, y);
		}

		protected void DrawImage(Texture2D image, float x, float y, float w, float h)
		{
			gameBase.DrawImage(image, x, y, w, h);
		}

		protected void DrawImage(Texture2D image, float x, float y, float w, float h,
			float sx, float sy, float sw, float sh)
		{
			gameBase.DrawImage(image, x, y, w, h, sx, sy, sw, sh);
		}

		protected void DrawString(String str, int x, int y) { gameBase.DrawString(str, x, y); }
		protected void DrawStringRight(String str, int x, int y) { gameBase.DrawStringRight(str, x, y); }
		protected void DrawStringMiddle(String str, int x, int y) { gameBase.DrawStringMiddle(str, x, y); }
		#endregion

		#region GameBase への受け渡し
		protected bool IsOverWaitTime() { return gameBase.IsOverWaitTime(); }
		protected bool IsClickLB() { return gameBase.IsClickLB(); }
		protected bool IsClickRB() { return gameBase.IsClickRB(); }
		protected int GetMouseX() { return gameBase.GetMouseX(); }
		protected int GetMouseY() { return gameBase.GetMouseY(); }
		protected int GetRandomNumber() { return gameBase.GetRandomNumber(); }
		protected void PlayBGM(String name) { gameBase.PlayBGM(name); }
		protected void StopBGM() { gameBase.StopBGM(); }
		protected void PlaySE(String name) { gameBase.PlaySE(name); }
		protected void SetVolumeBGM(float value) { gameBase.SetVolumeBGM(value); }
		protected void SetVolumeSE(float value) { gameBase.SetVolumeSE(value); }
		#endregion
	}
}
