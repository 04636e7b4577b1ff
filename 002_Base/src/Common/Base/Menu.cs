/*
 * Keeps an ordered list of entries, each with an id, a name and an enabled flag, plus a cursor
 * index that Next and Prev move with wraparound. Most accessors come in pairs: the one without
 * arguments acts on the entry at the cursor, and the other takes an explicit position. Positions
 * are never range-checked here, so a bad index fails in the ArrayList indexer. X, Y, Width and
 * Height are only stored and exposed.
 */
using System;
using System.Collections;

namespace GameCommon.Base {
	public class Menu {
		private ArrayList menu;
		private int x;
		private int y;
		private int width;
		private int height;
		private int index;

		public int X {
			get { return x; }
		}

		public int Y {
			get { return y; }
		}

		public int Width {
			get { return width; }
		}

		public int Height {
			get { return height; }
		}

		protected int Index {
			get { return index; }
		}

		public Menu() {
			menu = new ArrayList();
		}

		public Menu(int x, int y, int width, int height) {
			menu = new ArrayList();
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public void AddMenu(int id, string name) {
			menu.Add(new MenuBean(id, name));
		}

		protected void AddMenu(MenuBean mb) {
			menu.Add(mb);
		}

		public bool IsIndex(int index) {
			return this.index == index;
		}

		public int GetMenuId() {
			return GetMenuId(index);
		}

		public int GetMenuId(int index) {
			return GetMenuBean(index).Id;
		}

		public string GetMenuName() {
			return GetMenuName(index);
		}

		public string GetMenuName(int index) {
			return GetMenuBean(index).Name;
		}

		public int GetMenuCount() {
			return menu.Count;
		}

		public void Next() {
			// Wraps from the last entry back to 0: with 3 entries, index 2 becomes 0.
			if (index < GetMenuCount() - 1) {
				index++;
			} else {
				index = 0;
			}
		}

		public void Prev() {
			// From 0 jumps to the last entry; on an empty menu this sets the index to -1.
			if (index == 0) {
				index = GetMenuCount() - 1;
			} else {
				index--;
			}
		}

		public void Clear() {
			// Only the cursor is reset; the entries and their flags stay.
			index = 0;
		}

		public bool IsEnabled() {
			return IsEnabled(index);
		}

		public bool IsEnabled(int index) {
			// The enabled state is the entry's IsSelect flag, which Enable and Disable set.
			return GetMenuBean(index).IsSelect;
		}

		public void Disable() {
			Disable(index);
		}

		public void Disable(int index) {
			Select(index, false);
		}

		public void Enable() {
			Enable(index);
		}

		public void Enable(int index) {
			Select(index, true);
		}

		public void SetIndex(int index) {
			this.index = index;
		}

		public int GetIndex() {
			return index;
		}

		private void Select(int index, bool isSelect) {
			GetMenuBean(index).IsSelect = isSelect;
		}

		protected MenuBean GetMenuBean(int index) {
			return (MenuBean)menu[index];
		}

		protected MenuBean GetMenuBean() {
			return GetMenuBean(index);
		}

		/// <summary>
		/// Sorts ascending by Id: ids 3,1,2 become 2,1,3 and then 1,2,3. The cursor is not moved,
		/// so it then points at whichever entry landed in its slot.
		/// </summary>
		public void Sort() {
			if (GetMenuCount() > 1) {
				for (int i = GetMenuCount() - 1; i > 0; i--) {
					for (int j = 0; j < i; j++) {
						if (GetMenuId(i) < GetMenuId(j)) {
							MenuBean bean = GetMenuBean(j);
							menu[j] = GetMenuBean(i);
							menu[i] = bean;
						}
					}
				}
			}
		}

		public bool IsEnd() {
			return index == GetMenuCount() - 1;
		}

		public class MenuBean {
			private int id;
			private string name;
			private bool isSelect;

			public int Id {
				get { return id; }
			}

			public string Name {
				get { return name; }
			}

			public bool IsSelect {
				get { return isSelect; }
				set { this.isSelect = value; }
			}

			public MenuBean(int id, string name) {
				this.id = id;
				this.name = name;
				// New entries start enabled.
				this.isSelect = true;
			}
		}
	}
}
