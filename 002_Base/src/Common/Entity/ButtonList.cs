/*
 * Builds a list of buttons that all share one width and height. Each button is added through
 * SetButton and then read back by its index. Its x and y are kept in a private entry type.
 */
using System;
using GameCommon.Base;

namespace GameCommon.Entity {
	// 同じ幅と高さのボタンを、id・ラベル・位置で持つ一覧
	public class ButtonList : Menu {
		public ButtonList(int width, int height) : base(0, 0, width, height) {
		}

		public void SetButton(int id, string message, int x, int y) {
			// Each entry stores its own id, label and position. The width and height are not
			// stored per button.
			AddMenu(new ButtonBean(id, message, x, y));
		}

		public int GetCount() {
			return GetMenuCount();
		}

		public int GetId(int index) {
			return GetMenuId(index);
		}

		public string GetMessage(int index) {
			return GetMenuName(index);
		}

		public int GetX(int index) {
			// The cast assumes the entry at this index was added by SetButton as a ButtonBean.
			return ((ButtonBean)GetMenuBean(index)).X;
		}

		public int GetY(int index) {
			return ((ButtonBean)GetMenuBean(index)).Y;
		}

		public int GetWidth(int index) {
			// The index is ignored: every button reports the width given to the constructor, and
			// the same holds for the height.
			return Width;
		}

		public int GetHeight(int index) {
			return Height;
		}

		private class ButtonBean : MenuBean {
			private int x;
			private int y;

			public int X {
				get { return x; }
			}

			public int Y {
				get { return y; }
			}

			public ButtonBean(int id, string name, int x, int y) : base(id, name) {
				this.x = x;
				this.y = y;
			}
		}
	}
}
