/*
 * Base for controllers that forwards mode switches, game-data and config save/load, and controller
 * setup to the GameMain given at construction. It keeps the GameEntity for save-number lookups and
 * image paths. It also draws whole button lists: each button gets a filled box carrying its
 * message and then an outline, both in one state colour. That colour is red when the button's id
 * equals the given mode, blue when the mouse is over it and hover highlighting is on, and white
 * otherwise.
 */
using GameCommon.Entity;
using GameCommonXna.Controller;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MakeDungeon;
using MakeDungeon.Entity;

namespace MakeDungeon.Controller
{
	public abstract class ControlBase : AbstractControlEx
	{
        private GameEntity ge;

		public ControlBase(GameMain gm, GameEntity ge) : base(gm)
		{
            this.ge = ge;
		}

		/// <summary>
		/// Every forwarding helper below goes through this cast, so they all rely on GameBase being
		/// a GameMain; any other type throws InvalidCastException.
		/// </summary>
		private GameMain GetGameMain()
		{
			return (GameMain)GameBase;
		} 

        protected GameEntity GetGameEntity()
        {
            return ge;
        }

		protected void ModeMain()
		{
			GetGameMain().ModeMain();
		}

		protected void ModeTitle()
		{
			GetGameMain().ModeTitle();
		}

		protected void InitData()
		{
			GetGameMain().InitGameData();
		}

		protected void Save(int number)
		{
			GetGameMain().SaveData(number);
		}

		protected void Load(int number)
		{
			GetGameMain().LoadData(number);
		}

		protected void SaveConfig()
		{
			GetGameMain().SaveConfig();
		}

		protected void LoadConfig()
		{
			GetGameMain().LoadConfig();
		}

		protected void GetSaveList()
		{			
			GetGameMain().GetSaveList();
		}

        /// <summary>
        /// Linear scan of the entity's save entries that stops at the first match. An empty list
        /// gives false; for saved numbers {1, 3}, asking for 3 returns true on the second entry.
        /// </summary>
        protected bool IsExistSaveNumber(int number)
        {
            for (int i = 0 ; i < GetGameEntity().GetSaveDataCount(); i++) {
                if (GetGameEntity().GetSaveDataNumber(i) == number) {
                    return true;
                }
            }
            return false;
        }

		protected void InitCtrlMain()
		{
			GetGameMain().InitCtrlMain();
		}

		protected void InitCtrlTitle()
		{
			GetGameMain().InitCtrlTitle();
		}

        /// <summary>
        /// The parts are joined with a backslash, so ImagePath "img" and dir "room" load from
        /// "img\room".
        /// </summary>
        protected Texture2D LoadImageEx(string dir, string name) {
            return LoadImage(ge.ImagePath + "\\" + dir, name);
        }

        protected Texture2D LoadImageCommon(string name)
        {
            return LoadImage("common\\image", name);
        }

        protected void PlaySEClick()
        {
            PlaySE("click");
        }

		protected bool IsTrial() {
			return GetGameMain().IsTrial;
		}

        /// <summary>
        /// Black is set before the filled box, then the state colour is set again so the outline is
        /// drawn in red, blue or white.
        /// </summary>
        private void SetPolygonButton(ButtonList bl, int index, Color color, byte priolity)
        {
            SetColorBlack();
            SetFillRect(bl.GetMessage(index), color, bl.GetX(index), bl.GetY(index), bl.GetWidth(index), bl.GetHeight(index), priolity);
            SetColor(color);
            SetRect(bl.GetX(index), bl.GetY(index), bl.GetWidth(index), bl.GetHeight(index), priolity);
        }

        public void SetPolygonButtonNormal( ButtonList bl, int index, byte priolity)
        {
            SetPolygonButton(bl, index, Color.White, priolity);
        }

        public void SetPolygonButtonSelected(ButtonList bl, int index, byte priolity)
        {
            SetPolygonButton(bl, index, Color.Red, priolity);
        }

        public void SetPolygonButtonSelecting(ButtonList bl, int index, byte priolity)
        {
            SetPolygonButton(bl, index, Color.Blue, priolity);
        }

        protected void SetPolygonButton(ButtonList bl, int mode, byte priolity)
        {
            SetPolygonButton(bl, mode, priolity, true);
        }

        protected void SetPolygonButtonWithoutSelecting(ButtonList bl, int mode, byte priolity)
        {
            SetPolygonButton(bl, mode, priolity, false);
        }

        /// <summary>
        /// The selected test comes first, so a hovered selected button stays red. The hover box
        /// uses the list-wide Width and Height, not the per-button GetWidth and GetHeight, and the
        /// edges are strict. For a button at X 100 with Width 50, mouse X 101 to 149 counts as
        /// inside, but 100 and 150 do not.
        /// </summary>
        protected void SetPolygonButton(ButtonList bl, int mode, byte priolity, bool useSelecting)
        {
            for (int i = 0; i < bl.GetCount(); i++)
            {
                if (bl.GetId(i) == mode)
                {
                    SetPolygonButtonSelected(bl, i, priolity);
                }
                else if (useSelecting &&
                    (bl.GetX(i) < GetMouseX()) &&
                    (bl.GetX(i) + bl.Width > GetMouseX()) &&
                    (bl.GetY(i) < GetMouseY()) &&
                    (bl.GetY(i) + bl.Height > GetMouseY()))
                {
                    SetPolygonButtonSelecting(bl, i, priolity);
                }
                else
                {
                    SetPolygonButtonNormal(bl, i, priolity);
                }
            }
        }

        /// <summary>
        /// Mode -1 marks no button as selected unless a button's id is -1; hover highlighting still
        /// applies.
        /// </summary>
        protected void SetPolygonButton(ButtonList bl, byte priolity)
        {
            SetPolygonButton(bl ,-1, priolity);
        }
    }
}
