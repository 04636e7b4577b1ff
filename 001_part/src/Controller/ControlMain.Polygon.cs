/*
 * Runs the main dungeon screen's per-frame input handling and builds the box and gauge layer drawn
 * over the floor map. Hover-tracking methods keep the last hovered button index, save slot, map
 * cell or list index, and call UpdatePolygon only when that value changes. Click handlers move
 * through a five-level sub-mode stack: level 1 is main, command, event or game over; level 2 is
 * the chosen command; levels 3 to 5 are deeper choices. These handlers also change floors, zoom,
 * drag the map and start events. UpdatePolygon only raises a flag. On the next Update, the base
 * class clears the polygon data and calls SetPolygon, which rebuilds every box from the current
 * sub-modes. Draw runs each frame and picks between plain and selectable floor drawing.
 */
using Microsoft.Xna.Framework;
using MakeDungeon.Character;
using MakeDungeon.Entity.Room;
using GameCommon.Entity;

namespace MakeDungeon.Controller
{
    public partial class ControlMain : ControlBase
    {
        /////////////////////////////////////////////
        // 選択変更
        /////////////////////////////////////////////
        private void ChangeSelectBLFlr()
        {
            // ChangeSelectButton returns the index under the mouse, or -1, and requests a redraw
            // when it differs from the value passed in. Storing the result here makes the next
            // frame compare against this one.
            bfFlr = ChangeSelectButton(blFlr, bfFlr);
        }

        private void ChangeSelectBLCfm()
        {
            bfCfm = ChangeSelectButton(blCfm, bfCfm);
        }

        private void ChangeSelectBLLpg()
        {
            bfLpg = ChangeSelectButton(blLpg, bfLpg);
        }

        private void ChangeSelectBLEvn()
        {
            bfEvn = ChangeSelectButton(blEvn, bfEvn);
        }

        private void ChangeSelectSaveNumber()
        {
            // A redraw is requested only when the save slot under the cursor changes, so resting
            // on one slot does not rebuild polygons every frame.
            if (bfSvNm != GetSaveDataNumber())
            {
                UpdatePolygon();
                bfSvNm = GetSaveDataNumber();
            }
        }

        private void ChangeCoordinate()
        {
            // These are map cell coordinates under the mouse, not pixels. A redraw happens only
            // when the X or Y cell changes, so moving within one cell costs nothing.
            int mox = GetMouseOverMeasureX();
            int moy = GetMouseOverMeasureY();

            if (bfX != mox || bfY != moy)
            {
                UpdatePolygon();

                bfX = mox;
                bfY = moy;
            }
        }

        private void ChangeSelectIndex()
        {
            // Stays -1 when level 3 is not one of the four list modes. Leaving a list mode
            // therefore still changes bfIdx and triggers one redraw.
            int index = -1;

            switch (GetModeSub3rd())
            {
                case S3_MNS_BOSS:
                    index = GetBossIndex();
                    break;
                case S3_MNS_SET:
                    index = GetMonsterIndex();
                    break;
                case S3_MNS_TRAP:
                    index = GetTrapIndex();
                    break;
                case S3_MNS_TREASURE:
                    index = GetTreasureIndex();
                    break;
            }

            if (bfIdx != index)
            {
                UpdatePolygon();

                bfIdx = index;
            }
        }

        /// <summary>
        /// Button id 0 returns level 1 to S1_MAIN and drops the command bar. A positive id becomes
        /// the level-2 command. Returns true only when a command button was under the mouse, so
        /// callers can tell the click was consumed.
        /// </summary>
        private bool UpdateMainCommand()
        {
            bool isUpd = false;
            int id = GetButtonId(blCmd);
            if (id != -1)
            {
                PlaySEClick();

                if (id == 0)
                {
                    SetModeSub1st(S1_MAIN);
                    ClearModeSub2nd();
                    blCmd = null;
                }
                else if (id > 0)
                {
                    SetModeSub2nd((byte)id);
                }

                // 20階の場合は設置コマンドを利用不可
                if (GetFloorNumber() == 20)
                {
                    // 設置できない
                    if (S2_CMD_BUILD.Equals(GetModeSub2nd()) || S2_CMD_MONSTER.Equals(GetModeSub2nd()))
                    {
                        // On floor 20 the build and monster commands are rejected just after being
                        // chosen: the error box is shown and level 2 is cleared again. Calling
                        // UpdatePolygon twice is harmless because it only sets a flag.
                        SetErrorMessage("この階には設置できません。");
                        ClearModeSub2nd();
                        UpdatePolygon();
                    }
                }

                // Levels 3 to 5 are reset on every command click, even for id 0, so a newly chosen
                // command always starts from its first sub-step.
                ClearModeSub3rd();
                ClearModeSub4th();
                ClearModeSub5th();
                isUpd = true;

                // Nulling the sub button lists stops SetPolygon from drawing the previous
                // command's buttons, because each panel method returns early on null.
                blBld = null;
                blOpt = null;
                blMns = null;
                blInf = null;

                UpdatePolygon();
            }

            return isUpd;
        }

        private bool UpdateFloor()
        {
            int id = GetButtonId(blFlr);
            // Only a positive id counts as handled. No button (-1) or an id of 0 reports false to
            // the caller.
            bool isUpd = id > 0;
            switch (id)
            {
                case C_DOWN_1:
                    PlaySEClick();
                    FloorDown();

                    UpdatePolygon();
                    break;
                case C_DOWN_5:
                    PlaySEClick();
                    FloorDown5();

                    UpdatePolygon();
                    break;
                case C_DOWN_MAX:
                    PlaySEClick();
                    FloorReset();

                    UpdatePolygon();
                    break;
                case C_UP_1:
                    PlaySEClick();
                    FloorUp();

                    UpdatePolygon();
                    break;
                case C_UP_5:
                    PlaySEClick();
                    FloorUp5();

                    UpdatePolygon();
                    break;
                case C_UP_MAX:
                    PlaySEClick();
                    FloorLast();

                    UpdatePolygon();
                    break;
                case C_EXPANSION:
                    // Zoom changes in steps of 2 and is kept within 10 to 30. From 28, one click
                    // reaches 30 and further clicks are ignored silently. Zoom changes do not
                    // request a polygon rebuild.
                    if (mSize < 30)
                    {
                        PlaySEClick();
                        mSize += 2;
                    }
                    break;
                case C_REDUCTION:
                    if (mSize > 10)
                    {
                        PlaySEClick();
                        mSize -= 2;
                    }
                    break;
            }

            // イベントフラグチェック
            if (GetFloorNumber() == 4 && !GetGameEntity().IsEventExec(34))

            {
                // Checked on every call whatever button was pressed: the first time the player is
                // on floor 4, event 34 starts. ExecEvent ignores it if an event is already
                // running.
                ExecEvent(34);
            }

            return isUpd;
        }

        /// <summary>
        /// The first call starts a drag only if the mouse is inside the map area, x 1 to 799 and y
        /// 81 to 599. Each later call shifts the map origin by the mouse movement since the last
        /// call. Returns true whenever a drag starts or continues.
        /// </summary>
        private bool UpdateFloorMove()
        {
            bool isUpd = false;

            if (!isMapDrag)
            {
                if (GetMouseX() > 0 && GetMouseX() < 800 && GetMouseY() < 600 && GetMouseY() > 80)
                {
                    isMapDrag = true;
                    baseX = GetMouseX();
                    baseY = GetMouseY();

                    isUpd = true;
                }
            }
            else
            {
                // The move is applied only if the new origin stays strictly within X 100 to 700
                // and Y -100 to 450. Example: origin X 300, anchor 400, mouse 350 gives 300 - 50 =
                // 350, which is accepted.
                if ((mapStartX - (baseX - GetMouseX())) > 100 && (mapStartX - (baseX - GetMouseX())) < 700 && (mapStartY - (baseY - GetMouseY())) > -100 && (mapStartY - (baseY - GetMouseY())) < 450)
                {
                    mapStartX -= (baseX - GetMouseX());
                    mapStartY -= (baseY - GetMouseY());
                }

                // The anchor follows the mouse even when the move was rejected, so movement past a
                // bound is dropped, not saved up for later.
                baseX = GetMouseX();
                baseY = GetMouseY();

                isUpd = true;
            }

            return isUpd;
        }

        private void ResetFloorMove()
        {
            // Ends the drag. It is called on frames with no click, so the next left click begins a
            // fresh drag from its own anchor.
            isMapDrag = false;
            baseX = 0;
            baseY = 0;
        }

        // Commands 
        private void UpdateSelect3rd(ButtonList bl)
        {
            // A right click, or a left click on the id-0 button of the given list, closes the
            // current command by clearing level 2.
            if (IsClickRB() || (IsClickLB() && GetButtonId(bl) == 0))
            {
                PlaySEClick();
                bl = null;
                ClearModeSub2nd();
                UpdatePolygon();
            }
            // LB 
            else if (IsClickLB())
            {
                // Short-circuit order matters: the main command bar gets the click first, then the
                // level-3 list. Only a click neither of them takes is treated as a map drag.
                if ( !UpdateMainCommand()
                     && !ClickButton3rd(bl))
                {
                    UpdateFloorMove();
                }
                else
                {
                    UpdatePolygon();
                }
            }
            else
            {
                ResetFloorMove();
                // With no click this frame, only hover highlights are refreshed, for the command
                // bar and for the list of the active command.
                ChangeSelectBLCmd();
                switch (GetModeSub2nd())
                {
                    case S2_CMD_BUILD:
                        ChangeSelectBLBld();
                        break;
                    case S2_CMD_INFO:
                        ChangeSelectBLInf();
                        break;
                    case S2_CMD_MONSTER:
                        ChangeSelectBLMns();
                        break;
                    case S2_CMD_OPTION:
                        ChangeSelectBLOpt();
                        break;
                }
            }
        }

        // コマンドのクリック
        protected bool ClickButton3rd(ButtonList bl)
        {
            bool isUpd = false;
            int buttonId = GetButtonId(bl);
            // Any id from 0 up is stored as the level-3 mode. An id of 0 stores 0, which the base
            // class treats as unselected.
            if (buttonId >= 0)
            {
                PlaySEClick();
                SetModeSub3rd((byte)buttonId);
                isUpd = true;
                UpdatePolygon();
            }
            return isUpd;
        }

        private bool IsExistCharacter(int x, int y)
        {
            // Floor numbers are 1-based while the character lookups take a 0-based floor index,
            // hence the minus one. Venturers are checked before monsters.
            if (IsExistVenturer(GetFloorNumber() - 1, x, y))
            {
                return true;
            }

            if (IsExistMonster(GetFloorNumber() - 1, x, y))
            {
                return true;
            }

            return false;
        }

        private void FloorAddEvent()
        {
            // 最下層より下にイベント発生
            if (GetFloorCount() < 20)
            {
                // 実力が到達

                // 高階に到着

                // イベント未実行

                if (GetGameEntity().Famous > GetFloorCount()
                    && GetGameEntity().ArrivalFloor == GetFloorCount() - 1
                    && !GetGameEntity().IsEventExec(GetFloorCount() + 13))
                {
                    ExecEvent(GetFloorCount() + 13);
                }
            }
        }

        private void ExecEvent(int id)
        {
            // Ignored while already in event mode, so a running event is never replaced and eId
            // keeps its value.
            if (GetModeSub1st() != S1_EVENT)
            {
                SetModeSub1st(S1_EVENT);
                eId = id;
                UpdatePolygon();
            }
        }

        /////////////////////////////////////////////
        // ポリゴン表示
        /////////////////////////////////////////////
        protected override void SetPolygon()
        {
            // Builds the box layer in order: header, main-mode panels, command bar, the active
            // command's panel, event box, error box, confirm dialog. In game over nothing is
            // added.
            if (GetModeSub1st() == S1_GAMEOVER)
            {
                return;
            }

            SetPolygonCommon();

            if (GetModeSub1st() == S1_MAIN)
            {
                SetPolygonMain();
            }

            if (GetModeSub1st() == S1_COMMAND || GetModeSub1st() == S1_EVENT)
            {
                // The command bar stays on screen during events too, because this block covers
                // both S1_COMMAND and S1_EVENT.
                if (blCmd != null)
                {
                    SetBox(2, 36, 796, 42, COLOR_BOX__GLAY);
                    if (GetModeSub2nd() == S2_CMD_MONSTER && IsSelectedModeSub4th())
                    {
                        // While a monster placement is in progress (level 4 selected), the command
                        // bar is drawn without its selection highlight. In both calls an
                        // unselected level 2 (0) is passed as -1.
                        SetPolygonButtonWithoutSelecting(blCmd, GetModeSub2nd() == 0 ? -1 : GetModeSub2nd(), COLOR_BOX__GLAY);
                    }
                    else
                    {
                        SetPolygonButton(blCmd, GetModeSub2nd() == 0 ? -1 : GetModeSub2nd(), COLOR_BOX__GLAY);
                    }
                }

                switch (GetModeSub2nd())
                {
                    case S2_CMD_BUILD:
                        if (blBld != null)
                        {
                            SetPolygonButton(blBld, GetModeSub3rd() == 0 ? -1 : GetModeSub3rd(), COLOR_BOX__GLAY);
                            if (!IsDefaultModeSub3rd())
                            {
                                // The extra box at the top right appears only once a build
                                // sub-command has been chosen.
                                SetBox(650, 81, 145, 30, COLOR_BOX__GLAY);
                            }
                        }
                        break;
                    case S2_CMD_MONSTER:
                        SetPolygonMonster();
                        break;
                    case S2_CMD_INFO:
                        SetPolygonInfo();
                        break;
                    case S2_CMD_OPTION:
                        SetPolygonOption();
                        break;
                }

            }

            if (GetModeSub1st() == S1_EVENT)
            {
                // An event mode with no event id adds nothing more, and returns before the error
                // and confirm boxes.
                if (eId == -1)
                {
                    return;
                }

                // 選択肢以外
                if (!GetGameEntity().IsEventAnother(eId))
                {
                    // Choice-style events do not get the message box at the bottom of the screen.
                    SetBox(5, 500, 790, 95, COLOR_BOX__WHITE);
                }

                // The choice buttons appear only for a selection event, and only once the
                // character counter has reached the full length of its last message line. For
                // example, with three lines, eLine must be 2.
                if (GetGameEntity().IsEventSelect(eId) && eLine == GetGameEntity().GetEventMessageLine(eId) - 1 &&
                    eCount >= GetGameEntity().GetEventMessage(eId, GetGameEntity().GetEventMessageLine(eId) - 1).Length)
                {
                    SetPolygonButton(blEvn, COLOR_BOX__WHITE);
                }
            }

            // エラー通知
            if (errMsg != null && errMsg != "")
            {
                // The error box is drawn only for a non-empty message. Clearing errMsg and
                // requesting a redraw removes it.
                SetBox(250, 200, 350, 30, COLOR_BOX__WHITE);
            }

            // Confirm
            if (confirmMsg != null && confirmMsg.Count > 0)
            {
                SetBox(200, 200, 400, 150, COLOR_BOX__WHITE);
                SetPolygonButton(blCfm, COLOR_BOX__WHITE);
            }
        }

        private void SetPolygonCommon()
        {
            // Main Command
            SetBox(2, 2, 796, 31, COLOR_BOX__GLAY);
            // Money
            SetBox(5, 5, 250, 25, COLOR_BOX__GLAY);
            // Mana
            SetBox(260, 5, 100, 25, COLOR_BOX__GLAY);
            // Sub Title
            SetBox(365, 5, 200, 25, COLOR_BOX__GLAY);
            // Floor Weakness
            SetBox(570, 5, 100, 25, COLOR_BOX__GLAY);
            // Venturer Power
            SetBox(675, 5, 120, 25, COLOR_BOX__GLAY);

            // The floor toolbar and its buttons show only when no level-2 command is active, which
            // is also when UpdateFloor's buttons apply.
            if (GetModeSub2nd() == 0)
            {
                // Floor Tool
                SetBox(237, 566, 560, 31, COLOR_BOX__GLAY);
                SetPolygonButton(blFlr, COLOR_BOX__GLAY);
            }
        }

        /////////////////////////////////////////////
        // メイン
        /////////////////////////////////////////////

        public void SetPolygonMain()
        {
            // base_h is the running top edge of panels stacked in the right column: x 600, width
            // 198, each row 50 px tall.
            int base_h = 36;


            if (dispMonster)
            {
                // The first pass counts nest and boss rooms only to size the monster panel.
                int lvof = 0;
                // Nest Count
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomNest(i) || IsRoomBoss(i))
                    {
                        lvof++;
                    }
                }

                SetBox(600, base_h, 198, 32 + lvof * 50, COLOR_BOX__GLAY);
                base_h += 25;

                // contents
                SetLine(600, base_h, 600 + 198, base_h, COLOR_BOX__GLAY);

                // The second pass counts nests alone, so boss HP gauges are placed below all nest
                // rows. Example: 2 nests and 1 boss give a panel height of 182. With base_h at 61,
                // the boss gauge sits at y 61 + 32 + 100 = 193.
                lvof = 0;
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomNest(i))
                    {
                        lvof++;
                    }
                }

                // Boss
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomBoss(i))
                    {
                        if (IsAppearBoss(GetFloorNumber() - 1, i))
                        {
                            // ゲージ
                            SetColorGray();
                            SetFillRect(670, base_h + 32 + lvof * 50, 70, 6, COLOR_BOX__GLAY);
                            SetColorGreen();
                            // Gauge width is HP scaled to 70 px with integer division. For
                            // example, Hp 30 of HpMax 120 gives 2100 / 120 = 17 px.
                            SetFillRect(670, base_h + 32 + lvof * 50, GetBoss(GetFloorNumber() - 1, i).Hp * 70 / GetBoss(GetFloorNumber() - 1, i).HpMax, 6, COLOR_BOX__GLAY);
                        }
                        lvof++;
                    }
                }

                // Moves base_h past the monster panel so the venturer panel starts below it. With
                // 2 nests and 1 boss, 61 + 12 + 150 = 223.
                base_h += 12 + lvof * 50;
            }

            if (dispVenturer)
            {
                // Venturer Count
                SetBox(600, base_h, 198, 29 + GetVenturerCount() * 50, COLOR_BOX__GLAY);
                base_h += 25;
                SetLine(600, base_h, 600 + 198, base_h, COLOR_BOX__GLAY);

                for (int i = 0; i < GetVenturerCount(); i++)
                {
                    Venturer v = GetVenturer(i);

                    SetColorGray();
                    SetFillRect(650, base_h + 35 + i * 50, 70, 6, COLOR_BOX__GLAY);
                    SetColorGreen();
                    // Each venturer row gets a 70 px gauge: a gray background under a green bar
                    // scaled to HP the same way.
                    SetFillRect(650, base_h + 35 + i * 50, v.Hp * 70 / v.HpMax, 6, COLOR_BOX__GLAY);
                }
            }
        }

        /////////////////////////////////////////
        // 設置
        /////////////////////////////////////////

        public void SetPolygonMonster()
        {
            // The panel depends on how deep the selection is. Level 3 empty shows only the
            // category buttons. Level 4 empty shows the item list for that category. Level 5 empty
            // shows a preview box for the hovered map cell.
            if (blMns == null)
            {
                return;
            }

            if (IsDefaultModeSub3rd())
            {
                SetPolygonButton(blMns, -1, COLOR_BOX__GLAY);
                return;
            }

            if (IsDefaultModeSub4th())
            {

                SetPolygonButton(blMns, GetModeSub3rd(), COLOR_BOX__GLAY);

                switch (GetModeSub3rd())
                {
                    case S3_MNS_SET:
                        SetBox(MNS_START_X, MNS_START_Y, MNS_START_W, 275, COLOR_BOX__GLAY);

                        int lvof = 0;
                        // Only nests with a positive count on this floor get a row, so rows close
                        // up and lvof, not i, gives the position. The hovered row is red when it
                        // can be placed and gray otherwise.
                        for (int i = 0; i < GetGameEntity().GetRoomNestCount(); i++)
                        {
                            RoomNest rn = GetSelectingRoomNest(i);
                            if (rn.GetMaxCount(GetFloorNumber()) > 0)
                            {
                                int y = MNS_LIST_Y + lvof * MNS_LIST_H;
                                // A row's hit band runs from 17 px above its text line to 33 px
                                // below it, matching the 50 px highlight rectangle.
                                if (GetMouseX() > MNS_LIST_X && GetMouseX() < MNS_LIST_X2 && GetMouseY() >= (y - 17) && GetMouseY() < (y + 33))
                                {
                                    if (GetGameEntity().Mana - rn.Mana < 0 || rn.Cost + GetFloorCost() > GetFloorCostMax() || rn.GetMaxCount(GetFloorNumber()) < 1)
                                    {
                                        // mana不足
                                        SetColorGray();
                                    }
                                    else
                                    {
                                        SetColorRed();
                                    }

                                    SetFillRect(MNS_LIST_X + 1, y - 17, MNS_LIST_W, MNS_LIST_H, COLOR_BOX__GLAY);
                                }
                                lvof++;
                            }
                        }
                        break;
                    case S3_MNS_BOSS:
                        SetBox(MNS_START_X, MNS_START_Y, MNS_START_W, 235, COLOR_BOX__GLAY);
                        // The boss list always has four fixed rows, highlighted on hover.
                        for (int i = 0; i < 4; i++)
                        {
                            int y = MNS_LIST_Y + i * MNS_LIST_H;
                            int mana = GetRoomBossMana();

                            if (GetMouseX() > MNS_LIST_X && GetMouseX() < MNS_LIST_X2 && GetMouseY() >= (y - 17) && GetMouseY() < (y + 33))
                            {
                                if (GetGameEntity().Mana - mana < 0 || GetFloorCost() + GetFloorCostMax() > GetFloorCostMax())
                                {
                                    SetColorGray();
                                }
                                else
                                {
                                    SetColorRed();
                                }
                                SetFillRect(MNS_LIST_X + 1, y - 17, MNS_LIST_W, MNS_LIST_H, COLOR_BOX__GLAY);
                            }
                        }
                        break;
                    case S3_MNS_TRAP:
                        SetBox(MNS_START_X, MNS_START_Y, MNS_START_W, 325, COLOR_BOX__GLAY);
                        for (int i = 0; i < GetGameEntity().GetRoomTrapCount(); i++)
                        {
                            RoomTrap trap = GetSelectingRoomTrap(i);
                            // Traps and treasures highlight the selected index from GetTrapIndex
                            // or GetTreasureIndex, not the row under the mouse.
                            if (i == GetTrapIndex())
                            {
                                if (GetGameEntity().Mana - trap.Mana < 0 || trap.Cost + GetFloorCost() > GetFloorCostMax())
                                {
                                    SetColorGray();
                                }
                                else
                                {
                                    SetColorRed();

                                }
                                SetFillRect(MNS_LIST_X + 1, MNS_LIST_Y + i * MNS_LIST_H - 17, MNS_LIST_W, MNS_LIST_H, COLOR_BOX__GLAY);
                            }

                        }
                        break;
                    case S3_MNS_TREASURE:
                        SetBox(MNS_START_X, MNS_START_Y, MNS_START_W, 225, COLOR_BOX__GLAY);
                        for (int i = 0; i < GetGameEntity().GetRoomTreasureCount(); i++)
                        {
                            RoomTreasure treasure = GetSelectingRoomTreasure(i);
                            if (i == GetTreasureIndex())
                            {
                                if (GetGameEntity().Mana - treasure.Mana < 0 || treasure.Cost + GetFloorCost() > GetFloorCostMax())
                                {
                                    SetColorGray();
                                }
                                else
                                {
                                    SetColorRed();
                                }
                                SetFillRect(MNS_LIST_X + 1, MNS_LIST_Y + i * MNS_LIST_H - 17, MNS_LIST_W, MNS_LIST_H, COLOR_BOX__GLAY);
                            }
                        }
                        break;
                }
                return;
            }

            if (IsDefaultModeSub5th())
            {
                int moox = GetMouseOverMeasureX();
                int mooy = GetMouseOverMeasureY();
                // -1 means the cursor is off the map. The preview box is not shown in delete mode.
                if (moox != -1 && mooy != -1 && GetModeSub3rd() != S3_MNS_DELETE)
                {
                    SetBox(5, 81, 150, 150, COLOR_BOX__GLAY);
                }
            }
        }

        public void SetPolygonInfo()
        {
            if (blInf == null)
            {
                return;
            }

            // Floor Info への遷移時は選択しない
            if (GetModeSub3rd() != S3_INF_FLOOR)
            {
                SetPolygonButton(blInf, GetModeSub3rd() == 0 ? -1 : GetModeSub3rd(), COLOR_BOX__GLAY);
            }

            if (GetModeSub3rd() == S3_INF_FLOOR)
            {
                //資料表示
                SetBox(2, 81, 105, 215, COLOR_BOX__GLAY);
                SetPolygonButton(blFlrInf, COLOR_BOX__GLAY);

                SetBox(110, 81, 685, 507, COLOR_BOX__GLAY);
                SetBox(114, 84, 130, 25, COLOR_BOX__GLAY);
                SetLine(110, 112, 110 + 685, 112, COLOR_BOX__GLAY);
                SetBox(114, 115, 677, 111, COLOR_BOX__GLAY);
                SetLine(114, 140, 114 + 677, 140, COLOR_BOX__GLAY);
                // One boss box is added for each boss room on the shown floor, all at the same
                // position.
                for (int i = 0; i < GetRoomCount(infoFloor); i++)
                {
                    if (GetRoom(infoFloor, i).IsBoss())
                    {
                        SetBox(611, 345, 180, 240, COLOR_BOX__GLAY);
                        SetLine(612, 370, 612 + 179, 370, COLOR_BOX__GLAY);
                    }
                }
                SetBox(114, 230, 449, 112, COLOR_BOX__GLAY);
                SetLine(114, 255, 114 + 449, 255, COLOR_BOX__GLAY);
                SetBox(566, 230, 225, 112, COLOR_BOX__GLAY);
                SetLine(566, 255, 566 + 225, 255, COLOR_BOX__GLAY);
                SetBox(114, 345, 494, 240, COLOR_BOX__GLAY);
                SetLine(115, 370, 115 + 493, 370, COLOR_BOX__GLAY);
            }
            else if (GetModeSub3rd() == S3_INF_VENTURER)
            {
                SetBox(110, 81, 685, 465, COLOR_BOX__GLAY);
                // Page buttons appear only when there are more venturers than fit on one page.
                if (GetGameEntity().GetVenturerCount() > DISP_COUNT_VENTURER)
                {
                    SetPolygonButton(blLpg, COLOR_BOX__GLAY);
                }
            }

        }

        public void SetPolygonOption()
        {
            if (blOpt == null)
            {
                return;
            }
            SetPolygonButton(blOpt, GetModeSub3rd() == 0 ? -1 : GetModeSub3rd(), COLOR_BOX__GLAY);

            if (GetModeSub3rd() == S3_OPT_ALL)
            {
                SetBox(145, 110, 400, 145, COLOR_BOX__GLAY);
                // Each setting is a row of ten bars. Bar i is (i+1)*2 px tall at x 280+20i, so the
                // row rises left to right.
                for (int i = 0; i < 10; i++)
                {
                    // Speed lights bars 0 to GameSpeed-1, so speed 3 lights three bars. The volume
                    // rows use i <= volume, so a volume of 0 still lights one bar.
                    if (i <= GetGameEntity().GameSpeed - 1)
                    {
                        SetColorWhite();
                    }
                    else
                    {
                        SetColorGray();
                    }
                    SetFillRect(280 + i * 20, 145 - i * 2, 15, (i + 1) * 2, COLOR_BOX__GLAY);

                    if (i <= GetGameEntity().MusicVolume)
                    {
                        SetColorWhite();
                    }
                    else
                    {
                        SetColorGray();
                    }
                    SetFillRect(280 + i * 20, 185 - i * 2, 15, (i + 1) * 2, COLOR_BOX__GLAY);

                    if (i <= GetGameEntity().SeVolume)
                    {
                        SetColorWhite();
                    }
                    else
                    {
                        SetColorGray();
                    }
                    SetFillRect(280 + i * 20, 223 - i * 2, 15, (i + 1) * 2, COLOR_BOX__GLAY);

                }
            }
            else if (GetModeSub3rd() == S3_OPT_SAVE || GetModeSub3rd() == S3_OPT_LOAD)
            {
                int svNum = GetSaveDataNumber();

                for (int i = 0; i < 10; i++)
                {
                    SetBox(125, 85 + i * 45, 660, 40, COLOR_BOX__GLAY);

                    // 触れているところ
                    if ((IsDefaultModeSub4th() && i == svNum) || (IsSelectedModeSub4th() && i == sIndex))
                    {
                        // In load mode, a hovered slot with no save data is drawn gray instead of
                        // red, unless it is also sIndex.
                        if (GetModeSub3rd() == S3_OPT_LOAD && !IsExistSaveNumber(svNum) && i != sIndex)
                        {
                            SetColorGray();
                        }
                        else
                        {
                            SetColorRed();
                        }

                        SetFillRect(126, 86 + i * 45, 658, 38, COLOR_BOX__GLAY);

                    }
                }
            }
        }

        /////////////////////////////////////////
        // サブメソッド
        /////////////////////////////////////////
        private void SetErrorMessage(string msg)
        {
            // The redraw request makes the error box appear on the next Update. SetPolygon draws
            // it for any non-empty errMsg.
            errMsg = msg;
            UpdatePolygon();
        }

        /////////////////////////////////////////////
        // 表示
        /////////////////////////////////////////////
        public override void Draw(GameTime gameTime)
        {
            // Runs every frame, apart from the polygon rebuild. Game over and unknown modes draw
            // nothing here.
            switch (GetModeSub1st())
            {
                case S1_MAIN:
                    DrawMain();
                    break;
                case S1_COMMAND:
                    DrawCommand();
                    break;
                case S1_GAMEOVER:
                    DrawGameover();
                    break;
                case S1_EVENT:
                    DrawEvent();
                    break;
                default:
                    break;
            }
        }

        //随時更新
        private void DrawMain()
        {
            DrawFloor();
        }


        //操作中
        private void DrawCommand()
        {
            // During the monster command before placement starts (level 4 empty), the plain floor
            // is drawn. Every other command state uses the selectable floor view.
            if (GetModeSub2nd() == S2_CMD_MONSTER && IsDefaultModeSub4th())
            {
                DrawFloor();
            }
            else
            {
                DrawFloorSelect();
            }
        }

        private void DrawGameover()
        {
        }

        //対話中
        private void DrawEvent()
        {
            // The wall-selection and monster-setting events need the selectable floor view. All
            // other events show the plain floor.
            if (eId == E_SELECT_WALL || eId == E_SET_MONSTER)
            {
                DrawFloorSelect();
            }
            else
            {
                DrawFloor();
            }
        }
    }
}
