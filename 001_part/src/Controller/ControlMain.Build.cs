/*
 * Holds the grid logic for character movement and for the build menu. It covers direction turns
 * and one-step moves, occupancy tests for bosses, venturers, monsters and rooms, edge and wall
 * tests, and the click handling that edits floors. UpdateCommand waits for the wait time to pass,
 * builds the command buttons on first use, and sends clicks either to floor dragging and the main
 * commands or to the handler for the active sub-mode. UpdateBuild checks a clicked cell against
 * door, stair, room and edge rules before it takes mana and writes the part. Floors are read both
 * by the current floor number and by zero-based index, so the current floor is index
 * GetFloorNumber() - 1, the floor below is GetFloorNumber() and the floor above is
 * GetFloorNumber() - 2. Stairs stay paired by writing the matching stair, or a corridor, at the
 * same cell on the neighbouring floor.
 */
namespace MakeDungeon.Controller
{
    using MakeDungeon.Character;
    using GameCommon.Entity;
    using MakeDungeon;
    using MakeDungeon.Const;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public partial class ControlMain : ControlBase
    {
        // 指定方向にボスがいるか
        private bool IsExistFrontBoss(BattleCharacter bc, byte dr)
        {
            // Every room on the character's floor is scanned, and the first boss whose footprint
            // covers the cell in front ends the search with true.
            for (int i = 0; i < this.GetRoomCount(bc.Floor); i++)
            {
                // Rooms without a boss, and bosses that have not appeared, are skipped, so a
                // hidden boss never blocks the way.
                if (this.IsRoomBoss(bc.Floor, i) && this.GetRoomBoss(bc.Floor, i).IsAppear())
                {
                    int nextX = 0;
                    int nextY = 0;

                    // The sentinel 99 means the caller passed no direction, so the character's own
                    // facing is used; any other value is taken as an explicit direction.
                    switch (dr == 99 ? bc.Direction : dr)
                    {
                        case MainConst.D_EAST:            // 右
                            nextX = bc.X + 1;
                            nextY = bc.Y;
                            break;
                        case MainConst.D_WEST:            // 左
                            nextX = bc.X - 1;
                            nextY = bc.Y;
                            break;
                        case MainConst.D_NORTH:            // 上
                            nextX = bc.X;
                            nextY = bc.Y - 1;
                            break;
                        case MainConst.D_SOUTH:            // 下
                            nextX = bc.X;
                            nextY = bc.Y + 1;
                            break;
                    }

                    // The footprint spans columns X - Width/2 through X - Width/2 + Width - 1, and
                    // rows likewise with Depth. For width 3 at X 10 that is 9 to 11; for width 4
                    // it is 8 to 11, one column more to the left than to the right.
                    int bWidth = this.GetRoomBoss(bc.Floor, i).Width;
                    int bDepth = this.GetRoomBoss(bc.Floor, i).Depth;
                    for (int j = 0; j < bWidth; j++)
                    {
                        for (int k = 0; k < bDepth; k++)
                        {
                            if (this.GetRoomBoss(bc.Floor, i).X + j - bWidth / 2 == nextX &&
                                this.GetRoomBoss(bc.Floor, i).Y + k - bDepth / 2 == nextY)
                            {
                                // One covered cell is enough, so the search stops at the first
                                // match.
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        // 指定キャラクターの前にボスがいるかどうか（現在位置・自身の方向判定）
        private bool IsExistFrontBoss(BattleCharacter bc)
        {
            // 99 is the sentinel that makes the two-argument overload fall back to bc.Direction.
            return this.IsExistFrontBoss(bc, 99);
        }

        // キャラクターのフロア座標更新
        private void Progress(BattleCharacter bc)
        {
            // Y grows toward the south and X toward the east. A direction value outside the four
            // cases leaves the position unchanged. No wall or occupancy test is made here, so
            // callers check IsWall or IsExistCharacter first.
            switch (bc.Direction)
            {
                case MainConst.D_NORTH:            // 北
                    bc.Y -= 1;
                    break;
                case MainConst.D_EAST:             // 東
                    bc.X += 1;
                    break;
                case MainConst.D_SOUTH:             // 南
                    bc.Y += 1;
                    break;
                case MainConst.D_WEST:             // 西
                    bc.X -= 1;
                    break;
            }
        }

        // 移動先の曲がり角のインデックス（現在値の更新に利用）
        private int GetTpIndex(BattleCharacter bc)
        {
            // -1 means the character is not standing on any of its turning points.
            int tmpIdx = -1;
            for (int i = 0; i < bc.GetTurningPointCount(); i++)
            {
                // The floor must match as well, because the same X and Y can be a turning point on
                // another floor; the first matching index wins.
                if (bc.GetTPX(i) == bc.X &&
                    bc.GetTPY(i) == bc.Y &&
                    bc.GetTPFloor(i) == bc.Floor)
                {
                    tmpIdx = i;
                    break;
                }
            }
            return tmpIdx;
        }

        // キャラクターの向きを右方向に
        private void TurnRight(BattleCharacter bc)
        {
            // West wraps to north, and every other value is incremented, so turning right cycles
            // the direction constants in ascending order from north to west.
            if (bc.Direction == MainConst.D_WEST)
            {
                bc.Direction = MainConst.D_NORTH;
            }
            else
            {
                bc.Direction++;
            }
        }

        // キャラクターの向きを背後に
        private void TurnBack(BattleCharacter bc)
        {
            // Adds or subtracts 2 to reverse the facing within the range 0 to 3, e.g. 0 becomes 2,
            // 1 becomes 3, and 3 becomes 1.
            if (bc.Direction < 2)
            {
                bc.Direction += 2;
            }
            else
            {
                bc.Direction -= 2;
            }
        }

        // キャラクターの向きを左方向に
        private void TurnLeft(BattleCharacter bc)
        {
            // The mirror of TurnRight: north wraps to west, and every other value is decremented.
            if (bc.Direction == MainConst.D_NORTH)
            {
                bc.Direction = MainConst.D_WEST;
            }
            else
            {
                bc.Direction--;
            }
        }

        // 指定座標の先に壁があるかどうか
        private bool IsExistWall(BattleCharacter bc, byte[][] blocks,
                                   int bcX, int bcY, int frntX, int tpIdx, int relativeDirection)
        {
            bool isWall = false;
            // relativeDirection uses 0 to 3 for north, east, south and west. Any other value
            // leaves isWall false. The indexes are not range-checked, so the caller must keep the
            // neighbouring cell inside blocks.
            switch (relativeDirection)
            {
                case 0:            // 北方向
                    if (blocks[bcY - 1][frntX] == MainConst.B_WALL)
                    {
                        isWall = true;
                    }
                    break;
                case 1:             // 東方向
                    if (blocks[bcY][bcX + 1] == MainConst.B_WALL)
                    {
                        isWall = true;
                    }
                    break;
                case 2:             // 南方向
                    if (blocks[bcY + 1][1] == MainConst.B_WALL)
                    {
                        isWall = true;
                    }
                    break;
                case 3:             // 西方向
                    if (blocks[bcY][bcX - 1] == MainConst.B_WALL)
                    {
                        isWall = true;
                    }
                    break;
            }
            return isWall;
        }

        // 入力された方向に相手が居る・相手が居ないフロアの端が無いかどうかの確認
        private bool IsExistCharacter(BattleCharacter bc, int d)
        {
            // The target starts at the current cell and is moved one step by d. A d outside the
            // four directions leaves the target on the character's own cell.
            int nextX = bc.X;
            int nextY = bc.Y;

            switch (d)
            {
                case MainConst.D_EAST:
                    nextX++;
                    break;
                case MainConst.D_NORTH:
                    nextY--;
                    break;
                case MainConst.D_SOUTH:
                    nextY++;
                    break;
                case MainConst.D_WEST:
                    nextX--;
                    break;
            }

            // Leaving the floor is reported the same way as an occupied cell, so callers can treat
            // true simply as "cannot move there".
            if (nextX < 0 || nextY < 0 ||
                nextX >= this.GetFloorMaxX(bc.Floor) || nextY >= this.GetFloorMaxY(bc.Floor))
            {
                // 行き先がフロアの端ならば進めない
                return true;
            }

            // Venturers are checked before monsters, but the order does not change the result
            // because any hit returns true.
            if (this.IsExistVenturer(bc.Floor, nextX, nextY))
            {
                // 行き先が冒険者がいるなら進めない
                return true;
            }

            if (this.IsExistMonster(bc.Floor, nextX, nextY))
            {
                // 行き先がモンスターがいるなら進めない
                return true;
            }

            return false;
        }

        // 指定場所に冒険者がいるかどうか判定
        private bool IsExistVenturer(int f, int x, int y)
        {
            // Only venturers on floor f are compared, so a character at the same X and Y on
            // another floor does not count.
            for (int i = 0; i < this.GetVenturerCount(f); i++)
            {
                if (this.GetVenturer(f, i).X == x &&
                    this.GetVenturer(f, i).Y == y)
                {
                    return true;
                }
            }
            return false;
        }

        // 指定場所にモンスターがいるかどうか判定
        private bool IsExistMonster(int f, int x, int y)
        {
            for (int i = 0; i < this.GetRoomCount(f); i++)
            {
                // Only nest rooms are searched for monsters. Boss rooms are left to
                // IsExistFrontBoss.
                if (this.IsRoomNest(f, i))
                {
                    for (int j = 0; j < this.GetMonsterCount(f, i); j++)
                    {
                        // The first monster found on the cell ends the search.
                        if (this.GetMonster(f, i, j).X == x &&
                            this.GetMonster(f, i, j).Y == y)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // 位置情報から進めるかどうか判定（マス⇔壁・マス⇔マス）
        private bool IsWall(BattleCharacter bc)
        {
            // 現在位置と向いている方向が壁でないかどうかのチェック
            if (bc.Direction == MainConst.D_NORTH &&
                 (bc.Y == 0 || this.GetFloorPart(bc.Floor, bc.X, bc.Y - 1) == MainConst.B_WALL ||
                  (bc.IsMonster() &&
                   this.GetFloorPart(bc.Floor, bc.X, bc.Y - 1) == MainConst.B_DOOR)) || // 北檻
                (bc.Direction == MainConst.D_SOUTH &&
                 (bc.Y == this.GetFloorMaxY(bc.Floor) - 1 || this.GetFloorPart(bc.Floor, bc.X, bc.Y + 1) == MainConst.B_WALL ||
                  (bc.IsMonster() &&
                   this.GetFloorPart(bc.Floor, bc.X, bc.Y + 1) == MainConst.B_DOOR)) || // 南檻
                (bc.Direction == MainConst.D_WEST &&
                 (bc.X == 0 || this.GetFloorPart(bc.Floor, bc.X - 1, bc.Y) == MainConst.B_WALL ||
                  (bc.IsMonster() &&
                   this.GetFloorPart(bc.Floor, bc.X - 1, bc.Y) == MainConst.B_DOOR)) || // 西檻
                bc.Direction == MainConst.D_EAST &&
                 (bc.X == this.GetFloorMaxX(bc.Floor) - 1 || this.GetFloorPart(bc.Floor, bc.X + 1, bc.Y) == MainConst.B_WALL ||
                  (bc.IsMonster() &&
                   this.GetFloorPart(bc.Floor, bc.X + 1, bc.Y) == MainConst.B_DOOR))))) // 東檻
            {
                // Reached when the neighbour in the facing direction is off the floor or a wall,
                // or is a door and the character is a monster, so doors block only monsters. In
                // each clause the edge test comes first and short-circuits, so facing north at Y 0
                // returns true without reading row -1.
                return true;
            }
            return false;
        }

        // コマンド関連
        private void UpdateCommand(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // 待ち時間未経過ならば
            if (!this.IsOverWaitTime())
            {
                // フロアの移動中ならば
                if (this.isMapDrag)
                {
                    // While the wait time runs, only an ongoing floor drag is updated and all
                    // other input is ignored.
                    this.UpdateFloorMove();
                }
            }
            else
            {
                // 初めて表示する場合
                if (this.blCmd == null)
                {
                    // コマンド関連ボタンリスト初期化
                    this.blCmd = new ButtonList(90, 35);
                    // The same S2_CMD constants serve both as button ids here and as cases in the
                    // sub-mode switch below. The list is built once and kept in blCmd.
                    this.blCmd.SetButton(0, "進行", 5, 40);
                    this.blCmd.SetButton(S2_CMD_BUILD, "建築", 100, 40);
                    this.blCmd.SetButton(S2_CMD_MONSTER, "施設", 195, 40);
                    this.blCmd.SetButton(S2_CMD_INFO, "情報", 290, 40);
                    this.blCmd.SetButton(S2_CMD_OPTION, "設定", 385, 40);
                    // ポリゴン更新
                    this.UpdatePolygon();
                }

                // エラーメッセージ表示中ならば
                if (this.errMsg != null)
                {
                    // 何らかのクリックがなされたならば
                    if (this.IsClickLB() || this.IsClickRB())
                    {
                        // エラーメッセージを消す
                        this.SetErrorMessage(null);
                    }
                }
                // 通常モードならば
                else if (this.IsDefaultModeSub2nd())
                {
                    // 左クリック時
                    if (this.IsClickLB())
                    {
                        // フロア更新とフロア移動処理
                        if (!this.UpdateFloor() &&
                            !this.UpdateFloorMove())
                        {
                            // メインコマンド更新
                            this.UpdateMainCommand();
                        }
                    }
                    else
                    {
                        // フロア移動終了処理
                        this.ResetFloorMove();
                        // コマンド選択枠内でのマウスオーバー選択枠表示処理
                        this.ChangeSelectBLCmd();
                        // フロア上のマウスオーバー選択枠表示処理
                        this.ChangeSelectBLFlr();
                    }
                }
                else
                {
                    // サブコマンドに応じたモード
                    switch (this.GetModeSub2nd())
                    {
                        // Each sub-mode handler takes over all input for that mode. A mode value
                        // not listed here does nothing this call.
                        case S2_CMD_BUILD:     // 建築
                            this.UpdateBuild();
                            break;
                        case S2_CMD_MONSTER:     // モンスター情報
                            this.UpdateMonster();
                            break;
                        case S2_CMD_INFO:     // 情報
                            this.UpdateInfo();
                            break;
                        case S2_CMD_OPTION:     // 設定
                            this.UpdateOption();
                            break;
                    }
                }
            }
        }

        // 建築
        private void UpdateBuild()
        {
            // 初めて表示する場合
            if (this.blBld == null)
            {
                // 建築メニューボタンリスト初期化
                this.blBld = new ButtonList(75, 35);
                // Part constants are used as button ids, so the id chosen through UpdateSelect3rd
                // is the part value that the placement step later writes. Id 0 is the back button.
                this.blBld.SetButton(MainConst.B_CORRIDOR, "通路", 5, 85);
                this.blBld.SetButton(MainConst.B_WALL, "壁", 5, 125);
                this.blBld.SetButton(MainConst.B_DOOR, "扉", 5, 165);
                this.blBld.SetButton(MainConst.B_STAIR_DOWN, "下り階段", 5, 205);
                this.blBld.SetButton(MainConst.B_STAIR_UP, "上り階段", 5, 245);
                this.blBld.SetButton(0, "戻る", 5, 285);
                // ポリゴン更新
                this.UpdatePolygon();
            }

            // 建築メニューが選択されていない時
            if (this.IsDefaultModeSub3rd())
            {
                // 第三階層のサブコマンドの選択
                this.UpdateSelect3rd(this.blBld);

                // 20Ｆに初めて行く場合
                if ((this.GetFloorNumber() == 19) && this.GetModeSub3rd() == MainConst.B_STAIR_DOWN &&
                    !this.GetGameEntity().IsEventExec(E_LAST_FLOOR_1))
                {
                    // イベント実行モードへ
                    this.SetModeSub1st(S1_EVENT);
                    // 20階の下り階段が設置されるイベントを起動
                    this.eId = E_LAST_FLOOR_1;
                }
            }
            // 第三階層のサブコマンドが選択されている時
            else if (this.IsDefaultModeSub4th())
            {
                // 右クリックされた場合
                if (this.IsClickRB() || (this.IsClickLB() && (this.GetButtonId(this.blBld) == 0)))
                {
                    // クリック音
                    this.PlaySEClick();
                    // 建築メニュー終了
                    this.ClearModeSub3rd();
                    // ポリゴン更新
                    this.UpdatePolygon();
                }
                // 何れかが左クリックされた場合
                else if (this.IsClickLB())
                {
                    // マウスがある位置情報（マップ位置）
                    int overX = this.GetMouseOverMeasureX();
                    // Both getters return -1 when the mouse is not over a map cell, and every
                    // later map step tests both before reading the floor.
                    int overY = this.GetMouseOverMeasureY();

                    // メインコマンドもしくはサブコマンドがクリックされていないならば
                    if (!this.UpdateMainCommand() && !this.ClickButton3rd(this.blBld))
                    {
                        // 設置のみの処理ではないならば
                        if (!this.isSetBuild)
                        {
                            // Set only by the first click of a press that lands on the map. The
                            // branch that runs when no left or right click is reported clears it,
                            // so until then the press does not drag the floor.
                            this.isSetBuild = (overX != -1 && overY != -1);
                        }

                        // マウスがある位置が存在するならばその種類
                        byte selectPart = (byte)(((overX != -1) && (overY != -1)) ? this.GetFloorPart(overX, overY) : 99);

                        // 選択箇所がマップ上で 且つ 選択箇所にキャラクターがいない 且つ 選択箇所と今選択している場所が違うならば
                        if (overX != -1 && overY != -1 && !this.IsExistCharacter(overX, overY) &&
                            selectPart != this.GetModeSub3rd())
                        {
                            // エラーを含む建築不可フラグ
                            bool isSetFalse = false;

                            // 選択箇所が壁もしくは今回の設置が壁ならば
                            if (this.GetFloorPart(overX, overY) == MainConst.B_WALL || this.GetModeSub3rd() == MainConst.B_WALL)
                            {
                                // 選択箇所が一番左の列ならば
                                if (overX == 0)
                                {
                                    // 一番左の一番上
                                    if (overY == 0)
                                    {
                                        // A corner cell has only two neighbours, so only those are
                                        // read; each edge branch below likewise skips the side
                                        // that lies off the floor. The rule is that a wall may not
                                        // touch a door on any of its four sides, whether the wall
                                        // is being placed or replaced.
                                        if (this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    // 一番左の一番下
                                    else if (overY == this.GetFloorMaxY() - 1)
                                    {
                                        if (this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    else if (this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR)
                                    {
                                        // Left column, not a corner: the right neighbour and both
                                        // vertical neighbours are checked.
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                }
                                // 選択箇所が一番右の列ならば
                                else if (overX == this.GetFloorMaxX() - 1)
                                {
                                    // 一番右の一番上
                                    if (overY == 0)
                                    {
                                        // Top-right corner: only the cell below and the cell to
                                        // the left exist.
                                        if (this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    // 一番右の一番下
                                    else if (overY == this.GetFloorMaxY() - 1)
                                    {
                                        if (this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    else if (this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR)
                                    {
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                }
                                // 選択箇所が一番上の行ならば
                                else if (overY == 0)
                                {
                                    // Top row, not a corner: the left, right and lower neighbours
                                    // are checked.
                                    if (this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                    {
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                }
                                // 選択箇所が一番下の行ならば
                                else if (overY == this.GetFloorMaxY() - 1)
                                {
                                    if (this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                    {
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                }
                                // 領域の内部ならば
                                else
                                {
                                    // Interior cell: all four neighbours exist, and a door on any
                                    // of them refuses the placement.
                                    if (this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR ||
                                        this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR)
                                    {
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                }
                            }

                            // 選択箇所のエラーがないならば
                            if (!isSetFalse)
                            {
                                // 今回の設置対象が下り階段ならば
                                if (this.GetModeSub3rd() == MainConst.B_STAIR_DOWN)
                                {
                                    // 最下層ならば
                                    if (this.GetFloorCount() == this.GetFloorNumber())
                                    {
                                        // その階に部屋がないならば
                                        if (this.GetRoomCount() == 0)
                                        {
                                            // The floor count equals the current floor number only
                                            // on the deepest floor, so a new floor can be opened
                                            // only from there, and only once that floor holds at
                                            // least one room.
                                            this.SetErrorMessage("施設が設置されていません");
                                            isSetFalse = true;
                                        }
                                        // 1層目
                                        else if (this.GetFloorCount() == 1)
                                        {
                                            // 最下層に部屋が設置されたら知名度アップ
                                            this.GetGameEntity().Famous += 1;
                                        }
                                        else if (this.GetFloorCount() == 3)
                                        {
                                            // With three floors the placement is always refused
                                            // with a fixed message, so no fourth floor is added
                                            // through this path.
                                            this.SetErrorMessage("体験版では、これ以上設置出来ません");
                                            isSetFalse = true;
                                        }
                                        // 下り階段設置基準値外ならば
                                        else if (this.GetFloorCount() > this.GetGameEntity().Famous ||
                                            this.GetFloorCount() - 1 > this.GetGameEntity().ArrivalFloor)
                                        {
                                            // Reached for floor counts other than 1 and 3. With
                                            // one floor these limits are skipped, and Famous is
                                            // raised by 1 instead. For example, with a count of 4,
                                            // Famous must be at least 4 and ArrivalFloor at least
                                            // 3.
                                            this.SetErrorMessage("まだ設置することができません");
                                            isSetFalse = true;
                                        }
                                        else if (this.GetFloorNumber() == 19)
                                        {
                                            // On floor 19 the stair must lie within x 8 to 10 and
                                            // y 15 to 17. Once all checks pass, the new floor is
                                            // 10 + number / 2 cells on each side, using integer
                                            // division. From floor 19 that is 19 by 19, the size
                                            // of the rows below. The cost is 500 times the floor
                                            // count, read after AddFloor, plus 1, and the general
                                            // placement step then takes 1 more.
                                            if (overX <= 7 || overX >= 11 || overY <= 14 || overY >= 18)
                                            {
                                                this.SetErrorMessage("そこには設置できません");
                                                isSetFalse = true;
                                            }
                                        }

                                        // エラーがないならば
                                        if (!isSetFalse)
                                        {
                                            // 設置数に応じた新規フロアの追加（初期マップは壁のみ）
                                            this.AddFloor(10 + this.GetFloorNumber() / 2,
                                                10 + this.GetFloorNumber() / 2,
                                                overX, overY, (short)(this.GetFloorCount() + 2));

                                            // コスト減算
                                            this.GetGameEntity().Mana -= 500 * this.GetFloorCount() + 1;

                                            // 20F ならば
                                            if (this.GetFloorNumber() == 19)
                                            {
                                                // 20Fのイベントに利用するマップ
                                                byte[][] newMap = new byte[this.GetFloorMaxY(19)][];
                                                // A fixed layout, written over every cell of floor
                                                // index 19 before its stair and rooms are added.
                                                newMap[0] = new byte[] { 9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9};
                                                newMap[1] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[2] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[3] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[4] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[5] = new byte[] { 9,9,9,1,1,1,9,9,9,8,9,9,9,1,1,1,9,9,9};
                                                newMap[6] = new byte[] { 9,9,9,1,1,1,1,1,1,1,1,1,1,1,1,1,9,9,9};
                                                newMap[7] = new byte[] { 9,9,9,1,1,1,9,9,9,1,9,9,9,1,1,1,9,9,9};
                                                newMap[8] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[9] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[10] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[11] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[12] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[13] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[14] = new byte[] { 9,9,9,9,9,9,9,9,9,1,9,9,9,9,9,9,9,9,9};
                                                newMap[15] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[16] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[17] = new byte[] { 9,9,9,9,9,9,9,9,1,1,1,9,9,9,9,9,9,9,9};
                                                newMap[18] = new byte[] { 9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9,9};

                                                // Row index i is the Y coordinate and column index j
                                                // is the X coordinate, which is why SetFloorPart
                                                // gets j before i.
                                                for (int i = 0; i < newMap.Length; i++)
                                                {
                                                    for (int j = 0; j < newMap[i].Length; j++)
                                                    {
                                                        this.SetFloorPart(19, j, i, newMap[i][j]);
                                                    }
                                                }

                                                // 上り階段を設置
                                                this.SetFloorPart(19, overX, overY, MainConst.B_STAIR_UP);
                                                
                                                // 20F
                                                this.FloorUp();
                                                // リスの住居を設置
                                                this.AddRoomNest(38, 4, 6);
                                                // コウモリの住居を設置
                                                this.AddRoomNest(39, 14, 6);
                                                // オウカンの部屋を設置
                                                this.AddRoomBoss(4, 9, 2);
                                                // 19F
                                                this.FloorDown();
                                            }
                                        }
                                    }
                                    // 下り階段が置けないならば
                                    else if (this.GetFloorPart(this.GetFloorNumber(), overX, overY) != MainConst.B_CORRIDOR &&
                                        this.GetFloorPart(this.GetFloorNumber(), overX, overY) != MainConst.B_WALL)
                                    {
                                        // On floors other than the deepest, the paired cell on the
                                        // floor below (index GetFloorNumber()) must be a corridor
                                        // or a wall, because it is turned into an up stair.
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                    else if (this.GetFloorNumber() == 19)
                                    {
                                        // On floor 19, once a floor below exists, no further down
                                        // stairs are accepted.
                                        this.SetErrorMessage("この階にはもう設置できません");
                                        isSetFalse = true;
                                    }
                                    else
                                    {
                                        // 下層の設置位置を確定する
                                        this.SetFloorPart(this.GetFloorNumber(), (byte)overX, (byte)overY, MainConst.B_STAIR_UP);
                                    }
                                }
                                // 今回の設置が上り階段ならば
                                else if (this.GetModeSub3rd() == MainConst.B_STAIR_UP)
                                {
                                    // 上り階段が置けないならば
                                    if (this.GetFloorNumber() == 1 ||
                                        (this.GetFloorPart(this.GetFloorNumber() - 2, overX, overY) != MainConst.B_CORRIDOR &&
                                        this.GetFloorPart(this.GetFloorNumber() - 2, overX, overY) != MainConst.B_WALL) ||
                                        this.IsExistRoom(this.GetFloorNumber() - 2, overX, overY) ||
                                        this.IsExistRoom(overX, overY))
                                    {
                                        // An up stair is refused on floor 1, which has no floor
                                        // above. It is also refused where the cell above is not a
                                        // corridor or wall, or where a room covers the cell on
                                        // either floor. Otherwise the floor above gets the
                                        // matching down stair.
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                    // 一階層上のマップの変更
                                    else
                                    {
                                        // The cast to byte relies on overX and overY being valid
                                        // map cells, which the outer check has already ensured.
                                        this.SetFloorPart(this.GetFloorNumber() - 2, (byte)overX, (byte)overY, MainConst.B_STAIR_DOWN);
                                    }
                                }
                                // 今回の設置が扉ならば
                                else if (this.GetModeSub3rd() == MainConst.B_DOOR)
                                {
                                    // 一番左の列ならば
                                    if (overX == 0)
                                    {
                                        // A left-edge door must lie between the edge and a wall to
                                        // its right, with open cells above and below. Corners are
                                        // never allowed. For example, with a corridor above, a
                                        // corridor below and a wall to the right, the door is
                                        // accepted.
                                        if (overY == 0 || overY == this.GetFloorMaxY() - 1 ||
                                            this.GetFloorPart(overX + 1, overY) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    else if (overX == this.GetFloorMaxX() - 1)
                                    {
                                        // The right edge uses the mirror rule: the left neighbour
                                        // must be a wall, and the vertical neighbours must be
                                        // neither wall nor door.
                                        if (overY == 0 || overY == this.GetFloorMaxY() - 1 ||
                                            this.GetFloorPart(overX - 1, overY) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    else if (overY == 0)
                                    {
                                        // A top-row door needs a wall below it and open cells to
                                        // its left and right.
                                        if (overX == 0 || overX == this.GetFloorMaxX() - 1 ||
                                            this.GetFloorPart(overX, overY + 1) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    else if (overY == this.GetFloorMaxY() - 1)
                                    {
                                        // A bottom-row door needs a wall above it and open cells
                                        // to its left and right.
                                        if (overX == 0 || overX == this.GetFloorMaxX() - 1 ||
                                            this.GetFloorPart(overX, overY - 1) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR)
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                    // 領域内部
                                    else
                                    {
                                        // An interior door is accepted in one of two forms: walls
                                        // above and below with open left and right cells, or walls
                                        // left and right with open cells above and below. The
                                        // error fires only when both forms fail. For example,
                                        // walls above and below with corridors at the sides pass
                                        // the first form.
                                        if ((this.GetFloorPart(overX, overY - 1) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY + 1) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX - 1, overY) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX + 1, overY) == MainConst.B_DOOR) &&
                                            (this.GetFloorPart(overX - 1, overY) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX + 1, overY) != MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY - 1) == MainConst.B_DOOR ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_WALL ||
                                            this.GetFloorPart(overX, overY + 1) == MainConst.B_DOOR))
                                        {
                                            this.SetErrorMessage("そこには設置できません");
                                            isSetFalse = true;
                                        }
                                    }
                                }

                                // 選択箇所が下り階段ならば
                                else if (this.GetFloorPart(overX, overY) == MainConst.B_STAIR_DOWN)
                                {
                                    // 下り階段の数が2未満なら設置できない
                                    if (this.StairDownCount() < 2 ||
                                        this.IsExistRoom(overX, overY) ||
                                        this.IsExistRoom(this.GetFloorNumber(), overX, overY))
                                    {
                                        // Replacing a down stair needs at least two on this floor,
                                        // so one always remains. It is refused where a room covers
                                        // the cell here or on the floor below. When allowed, the
                                        // paired up stair below goes back to a corridor.
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                    else
                                    {
                                        // 下層のフロアの同じ位置を通路に戻す
                                        this.SetFloorPart(this.GetFloorNumber(), overX, overY, MainConst.B_CORRIDOR);
                                    }
                                }
                                // 選択箇所が上り階段ならば
                                else if (this.GetFloorPart(overX, overY) == MainConst.B_STAIR_UP)
                                {
                                    // 上り階段の数が2未満なら設置できない
                                    if (this.StairUpCount() < 2 ||
                                        this.IsExistRoom(overX, overY) ||
                                        this.IsExistRoom(this.GetFloorNumber() - 2, overX, overY))
                                    {
                                        // The same rule for replacing an up stair. Its pair on the
                                        // floor above becomes a corridor again.
                                        this.SetErrorMessage("そこには設置できません");
                                        isSetFalse = true;
                                    }
                                    else
                                    {
                                        // 上層のフロアの同じ位置を通路に戻す
                                        this.SetFloorPart(this.GetFloorNumber() - 2, overX, overY, MainConst.B_CORRIDOR);
                                    }
                                }
                            }

                            // 再度エラーチェック
                            if (!isSetFalse) 
                            {
                                // 今回の設置対象をデフォルト背景マップに反映する
                                this.GetGameEntity().Mana -= 1;
                                // Every accepted placement costs 1 mana. The selected mode value
                                // is written as the part, because the build buttons use part
                                // constants as ids.
                                this.SetFloorPart(overX, overY, this.GetModeSub3rd());
                            }

                            // ポリゴン更新
                            this.UpdatePolygon();
                        }

                        // 1箇所関係の処理ならば
                        if (!this.isSetBuild)
                        {
                            // フロアドラッグ
                            this.UpdateFloorMove();
                        }
                        
                    }
                }
                else
                {
                    // 1箇所関係の処理フラグ
                    this.isSetBuild = false;
                    
                    // フロアドラッグ終了
                    this.ResetFloorMove();
                    
                    // コマンド選択枠内でのマウスオーバー選択枠表示処理
                    this.ChangeSelectBLCmd();
                    // 建築メニュー選択枠内でのマウスオーバー選択枠表示処理
                    this.ChangeSelectBLBld();
                }
            }
        }

        // 指定した場所に部屋があるかどうかを確認
        private bool IsExistRoom(int x, int y)
        {
            // Uses the current floor's zero-based index.
            return this.IsExistRoom(this.GetFloorNumber() - 1, x, y);
        }
        // 指定した場所に部屋があるかどうかを確認
        private bool IsExistRoom(int f, int x, int y)
        {
            // Rooms are tested in order, and the first one covering (x, y) returns true.
            int halfWidth = 0;
            int halfDepth = 0;
            int leftX = 0;
            int topY = 0;
            for (int i = 0; i < this.GetRoomCount(f); i++)
            {
                // 要素の半分（あまりを切り捨てた商）
                halfWidth = this.GetRoom(f,i).Width / 2;
                halfDepth = this.GetRoom(f, i).Depth / 2;
                // The room spans X - leftX through X + halfWidth. For width 3, halfWidth and leftX
                // are both 1, giving X-1 to X+1. For width 4, halfWidth is 2 and leftX is 1,
                // giving X-1 to X+2. Depth works the same way on Y.
                leftX = halfWidth - (this.GetRoom(f, i).Width % 2 == 0 ? 1 : 0);
                topY = halfDepth - (this.GetRoom(f, i).Depth % 2 == 0 ? 1 : 0);
                // Both bounds are inclusive, so edge cells of a room count as inside it.
                if (this.GetRoom(f, i).X - leftX <= x && (this.GetRoom(f, i).X + halfWidth) >= x &&
                    (this.GetRoom(f, i).Y) - topY <= y && (this.GetRoom(f, i).Y + halfDepth) >= y)
                {
                    return true;
                }
            }
            return false;
        }

        // 下り階段の数を数える
        private int StairDownCount()
        {
            // Only the current floor is counted. Replacing a stair is refused when this count is
            // below 2.
            return this.FloorPartCount(MainConst.B_STAIR_DOWN);
        }
        
        // 上り階段の数を数える
        private int StairUpCount()
        {
            // Counted on the current floor, like StairDownCount.
            return this.FloorPartCount(MainConst.B_STAIR_UP);
        }

        // 指定されたパートの個数をカウント
        private int FloorPartCount(byte part)
        {
            // Scans every cell of the current floor, rows by i and columns by j, and returns 0
            // when the part does not appear.
            int count = 0;
            for (int i = 0; i < this.GetFloorMaxY(); i++)
            {
                for (int j = 0; j < this.GetFloorMaxX(); j++)
                {
                    // The two-argument GetFloorPart takes X first, so j is the column and i is the
                    // row.
                    if (this.GetFloorPart(j, i) == part)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
