/*
 * Draws the dungeon screen for the main controller in isometric projection: the floor grid, the
 * wall frame around it, rooms, monsters, bosses and adventurers, plus the header, side lists and
 * the cost and mana panels for build and monster placement. DrawEffect is the entry point: it
 * draws the header, then dispatches on the sub-mode to the main list view or the command views.
 * DrawFloor walks the grid row by row (j), then column by column (k), and draws each cell's tile,
 * room image and characters before moving on, so later cells overlap earlier ones. Every grid
 * image is placed through DrawPart's formula, which maps cell (k, j) to val0 = k-j-1 and val1 =
 * k+j. The mouse-over cell, the sub-mode fields and the mSize/mapStartX/mapStartY layout values
 * are shared across all these methods.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameCommon.Entity;
using MakeDungeon.Character;
using MakeDungeon.Const;
using MakeDungeon.Entity;
using MakeDungeon.Entity.Room;

namespace MakeDungeon.Controller
{
    /// <summary>
    /// メインコントローラ
    /// </summary>
    public partial class ControlMain : ControlBase
    {
        //フロア描画
        private void DrawFloor(Boolean isSelect)
        {
            //--模様--
            //地上
            String map = (GetFloorNumber() < 15 ? "map1" : "map2");
            //扉1
            String door1 = (GetFloorNumber() < 15 ? "door11" : "door21");
            //扉2
            String door2 = (GetFloorNumber() < 15 ? "door12" : "door22");
            //床
            String floor = (GetFloorNumber() < 15 ? "floor1" : "floor2");
            //階段下り
            String stairD = (GetFloorNumber() < 15 ? "staird1" : "staird2");
            //階段上がり
            String stairU1 = (GetFloorNumber() < 15 ? "stairu11" : "stairu21");
            //階段上がり
            String stairU2 = (GetFloorNumber() < 15 ? "stairu12" : "stairu22");
            //階段上がり
            String stairU3 = (GetFloorNumber() < 15 ? "stairu13" : "stairu23");
            //階段上がり
            String stairU4 = (GetFloorNumber() < 15 ? "stairu14" : "stairu24");
            //壁模様1
            String wall1 = (GetFloorNumber() < 15 ? "wall11" : "wall21");
            //壁模様2
            String wall2 = (GetFloorNumber() < 15 ? "wall12" : "wall22");
            //壁模様3
            String wall3 = (GetFloorNumber() < 15 ? "wall13" : "wall23");

            //-投影-
            //１部屋分右に寄せながら描画
            for (int i = 0; i < GetFloorMaxX() + 2; i++)
            {
                // Each i draws the wall tile for cell (i-1, -1), the row just above the floor. For
                // k = i-1 and j = -1, the arguments i-1 and i-2 equal k-j-1 and k+j, so the row
                // runs from k = -1 to k = MaxX. Only the last step, the corner at k = MaxX, uses
                // wall3. The others alternate wall1 and wall2 by the parity of i. mSize/2 raises
                // the tile so it stands above ground level.
                if (i == GetFloorMaxX() + 1)
                {
                    SetColorWhite();
                    DrawPart(map, wall3, i - 1, i - 2, mSize / 2);
                }
                else
                {
                    SetColorWhite();
                    DrawPart(map, (i % 2 == 0 ? wall1 : wall2), i - 1, i - 2, mSize / 2);
                }
            }

            //マウスオーバーしているマスのMeasureを取得
            int mx = GetMouseOverMeasureX();
            //マウスオーバーしているマスのMeasureを取得
            int my = GetMouseOverMeasureY();

            //フロア描画
            for (int j = 0; j < GetFloorMaxY(); j++)
            {
                //Y投影
                SetColorWhite();
                // Left frame tile for cell (-1, j): with k = -1, k-j-1 = -j-2 and k+j = j-1. It is
                // drawn before the row's cells so they overlap it. Even rows use wall2 and odd
                // rows use wall1.
                DrawPart(map, (j % 2 == 0 ? wall2 : wall1), -j - 2, j - 1, mSize / 2);

                //X描画
                for (int k = 0; k < GetFloorMaxX(); k++)
                {

                    //建築選択に応じて描画色変更
                    if (isSelect)
                    {
                        // Footprint of the room being placed around the hovered cell. It covers k
                        // in [mx-mol, mx+mw] and j in [my-mor, my+md]. Width 3 gives mw=1 and
                        // mol=1, so columns mx-1..mx+1. Width 4 gives mw=2 and mol=1, so columns
                        // mx-1..mx+2 (four cells). Width 1 leaves only mx.
                        int mw = 0;
                        int md = 0;
                        int mol = 0;
                        int mor = 0;
                        // Outside monster placement, or when bIndex is negative, all four extents
                        // stay 0, so only the hovered cell itself is highlighted.
                        if (bIndex >= 0 && GetModeSub2nd() == S2_CMD_MONSTER)
                        {
                            switch (GetModeSub3rd())
                            {
                                //ボス建築
                                case S3_MNS_BOSS:
                                    mw = GetSelectingRoomBoss().Width / 2;
                                    md = GetSelectingRoomBoss().Depth / 2;
                                    mol = mw - (GetSelectingRoomBoss().Width % 2 == 0 ? 1 : 0);
                                    mor = md - (GetSelectingRoomBoss().Depth % 2 == 0 ? 1 : 0);
                                    break;
                                //巣建築
                                case S3_MNS_SET:
                                    mw = GetSelectingRoomNest().Width / 2;
                                    md = GetSelectingRoomNest().Depth / 2;
                                    mol = mw - (GetSelectingRoomNest().Width % 2 == 0 ? 1 : 0);
                                    mor = md - (GetSelectingRoomNest().Depth % 2 == 0 ? 1 : 0);
                                    break;
                                //トラップ建築
                                case S3_MNS_TRAP:
                                    mw = GetSelectingRoomTrap().Width / 2;
                                    md = GetSelectingRoomTrap().Depth / 2;
                                    mol = mw - (GetSelectingRoomTrap().Width % 2 == 0 ? 1 : 0);
                                    mor = md - (GetSelectingRoomTrap().Depth % 2 == 0 ? 1 : 0);
                                    break;
                                //宝物庫建築
                                case S3_MNS_TREASURE:
                                    mw = GetSelectingRoomTreasure().Width / 2;
                                    md = GetSelectingRoomTreasure().Depth / 2;
                                    mol = mw - (GetSelectingRoomTreasure().Width % 2 == 0 ? 1 : 0);
                                    mor = md - (GetSelectingRoomTreasure().Depth % 2 == 0 ? 1 : 0);
                                    break;
                            }
                        }
                        //マウスオーバーフラグ
                        if (mx != -1 && my != -1
                            && mx - mol <= k && mx + mw >= k
                            && my - mor <= j && my + md >= j)
                        {
                            // GetMouseOverMeasureX/Y return -1 when the mouse is off the grid, so
                            // nothing is tinted red then.
                            SetColorRed();
                        }
                        else
                        {
                            SetColorWhite();
                        }
                    }
                    else
                    {
                        //イベント中の強調表示
                        if ((eId >= E_LAST_FLOOR_1 && eId <= E_LAST_FLOOR_3) &&
                            (k > 7 && k < 11 && j > 14 && j < 18))
                        {
                            // During the last-floor events, the 3×3 block k 8..10, j 15..17 is
                            // tinted red to point it out.
                            SetColorRed();
                        }
                        else
                        {
                            SetColorWhite();
                        }
                    }

                    //マスの状態に応じて描画
                    Byte part = GetFloorPart(k, j);
                    // The colour chosen above stays in force for the tile and for any room image
                    // drawn on this cell. Character and boss drawing set their own colour
                    // afterwards.
                    switch (part)
                    {
                        //道描画
                        case MainConst.B_CORRIDOR:
                            // A corridor is a flat floor tile with no raise, so it sits at ground
                            // level.
                            DrawPart(map, floor, k - j - 1, k + j);
                            break;

                        //扉描画
                        case MainConst.B_DOOR:
                            // The door frame is picked from the neighbours. door1 is used on the
                            // left or right edge column, or when the vertical neighbour is neither
                            // door nor wall: the cell above for j > 0, the cell below for j = 0.
                            // Otherwise door2 is used. && binds tighter than ||, so each neighbour
                            // test is a single grouped clause.
                            DrawPart(map, floor, k - j - 1, k + j);
                            //枠画像切り替え
                            if (k == 0 || k == GetFloorMaxX() - 1 || j > 0 && GetFloorPart(k, j - 1) != MainConst.B_DOOR
                                && GetFloorPart(k, j - 1) != MainConst.B_WALL || j == 0 && GetFloorPart(k, j + 1) != MainConst.B_DOOR
                                && GetFloorPart(k, j + 1) != MainConst.B_WALL)
                            {
                                //上下開き
                                DrawPart(map, door1, k - j - 1, k + j, mSize / 2);
                            }
                            else
                            {
                                //左右開き
                                DrawPart(map, door2, k - j - 1, k + j, mSize / 2);
                            }
                            break;

                        //階段上がり
                        case MainConst.B_STAIR_UP:
                            DrawPart(map, floor, k - j - 1, k + j);
                            // stairU1 is the default, and the branches below pick a variant by
                            // which side is open. Inside the grid, stairU2 is chosen when k-1 is a
                            // wall and k+1 is open, stairU4 the mirror of that, stairU3 when j+1
                            // is a wall and j-1 is open, and stairU1 when j-1 is a wall and j+1 is
                            // open. The edge columns and rows repeat this choice but only test
                            // neighbours that exist inside the grid.
                            string stairU = stairU1;

                            //左端
                            if (k == 0)
                            {
                                if (j == 0)
                                {
                                    if (GetFloorPart(k + 1, j) != MainConst.B_WALL) { stairU = stairU2; }
                                }
                                else if (j == GetFloorMaxY() - 1)
                                {
                                    stairU = (GetFloorPart(k + 1, j) == MainConst.B_WALL ? stairU3 : stairU2);
                                }
                                else if (GetFloorPart(k + 1, j) != MainConst.B_WALL) { stairU = stairU2; }
                                else if (GetFloorPart(k, j - 1) != MainConst.B_WALL) { stairU = stairU3; }
                            }
                            //右端
                            else if (k == GetFloorMaxX() - 1)
                            {
                                if (j == 0)
                                {
                                    if (GetFloorPart(k - 1, j) != MainConst.B_WALL) { stairU = stairU4; }
                                }
                                else if (j == GetFloorMaxY() - 1)
                                {
                                    stairU = (GetFloorPart(k - 1, j) == MainConst.B_WALL ? stairU3 : stairU4);
                                }
                                else if (GetFloorPart(k - 1, j) != MainConst.B_WALL) { stairU = stairU4; }
                                else if (GetFloorPart(k, j - 1) != MainConst.B_WALL) { stairU = stairU3; }
                            }
                            //中央
                            else
                            {
                                // In the top row, the stair keeps stairU1 when the cell below is
                                // open. When the cell below is a wall, it turns toward an open
                                // right neighbour (stairU2), and otherwise toward the left
                                // (stairU4).
                                if (j == 0)
                                {
                                    if (GetFloorPart(k, j + 1) == MainConst.B_WALL)
                                    {
                                        if (GetFloorPart(k + 1, j) != MainConst.B_WALL) { stairU = stairU2; }
                                        else { stairU = stairU4; }
                                    }
                                }
                                else if (j == GetFloorMaxY() - 1)
                                {
                                    if (GetFloorPart(k, j - 1) != MainConst.B_WALL) { stairU = stairU3; }
                                    else if (GetFloorPart(k + 1, j) != MainConst.B_WALL) { stairU = stairU2; }
                                    else { stairU = stairU4; }
                                }
                                else if (GetFloorPart(k - 1, j) == MainConst.B_WALL && GetFloorPart(k + 1, j) != MainConst.B_WALL) { stairU = stairU2; }
                                else if (GetFloorPart(k, j - 1) == MainConst.B_WALL && GetFloorPart(k, j + 1) != MainConst.B_WALL) { stairU = stairU1; }
                                else if (GetFloorPart(k + 1, j) == MainConst.B_WALL && GetFloorPart(k - 1, j) != MainConst.B_WALL) { stairU = stairU4; }
                                else if (GetFloorPart(k, j + 1) == MainConst.B_WALL && GetFloorPart(k, j - 1) != MainConst.B_WALL) { stairU = stairU3; }
                            }
                            //枠描画
                            DrawPart(map, stairU, k - j - 1, k + j, mSize / 2);
                            break;

                        //階段下り
                        case MainConst.B_STAIR_DOWN:
                            // Both the floor tile and the down-stair image are drawn flat, with no
                            // raise.
                            DrawPart(map, floor, k - j - 1, k + j);
                            DrawPart(map, stairD, k - j - 1, k + j);
                            break;

                        //壁描画
                        case MainConst.B_WALL:
                            // Walls alternate wall1 and wall2 in a checkerboard by the parity of
                            // k+j, and are raised by mSize/2 so they stand above the floor tiles.
                            DrawPart(map, ((k + j) % 2 == 0 ? wall1 : wall2), k - j - 1, k + j, mSize / 2);
                            break;
                    }

                    //部屋がある場合
                    for (int i = 0; i < GetRoomCount(); i++)
                    {
                        // A room's image is drawn only on its anchor cell (X, Y). Every room is
                        // scanned for every cell, so the cost grows with cells × rooms.
                        if (GetRoom(i).X == k && GetRoom(i).Y == j)
                        {
                            //宝物庫
                            if (IsRoomTreasure(i))
                            {
                                //扉の向きを確定
                                int door = 1;
                                // A treasure room gets suffix 1 by default. It gets suffix 2 when
                                // the cell to its left or right is open (not a wall), with
                                // out-of-grid sides skipped, so the image name ends in the door
                                // orientation.
                                if (k > 0 && GetFloorPart(k - 1, j) != MainConst.B_WALL
                                    || k < GetFloorMaxX() - 1 && GetFloorPart(k + 1, j) != MainConst.B_WALL)
                                {
                                    door = 2;
                                }
                                DrawPart("part", GetRoom(i).ImageName + door, k - j - 1, k + j, mSize / 2);
                            }
                            //トラップ
                            else if (this.IsRoomTrap(i) 
                                && this.GetRoomTrap(i).TrapKind != MainConst.TRAP_SLEEP)
                            {
                                // Traps other than the sleep kind are drawn flat. Sleep traps fall
                                // through to the next branch and are drawn raised like other
                                // rooms.
                                DrawPart("part", GetRoom(i).ImageName, k - j - 1, k + j);
                            }
                            //ボス
                            else if (!this.IsRoomBoss(i) 
                                || !this.GetRoomBoss(i).IsAppear())
                            {
                                // Once its boss has appeared, a boss room's own image is skipped,
                                // and the boss sprite is drawn further below instead.
                                DrawPart("part", GetRoom(i).ImageName, k - j - 1, k + j, mSize / 2);
                            }
                        }
                    }

                    //Nestルーム内のモンスター描画
                    for (int i = 0; i < GetRoomCount(); i++)
                    {
                        // DrawCharacter draws a monster only when its position equals (k, j).
                        // Calling it inside the cell loop draws each monster right after its
                        // cell's tile, in the same depth order as the grid.
                        if (IsRoomNest(i))
                        {
                            for (int l = 0; l < GetMonsterCount(i); l++)
                            {
                                DrawCharacter(GetMonster(i, l), "monster", k, j);
                            }
                        }
                        else if (IsRoomBoss(i) && GetRoomBoss(i).IsAppear()
                            && GetRoomBoss(i).X + 1 == k && GetRoomBoss(i).Y + 1 == j)
                        {
                            // The boss is drawn when the loop reaches cell (X+1, Y+1) of its room.
                            // Its tint shows its status: yellow, purple, blue or gray, and white
                            // for any other status.
                            switch (GetBossData(i).Status)
                            {
                                case MainConst.STS_PLYZE:
                                    SetColorYellow();
                                    break;
                                case MainConst.STS_POISON:
                                    SetColor(Color.Purple);
                                    break;
                                case MainConst.STS_SLEEP:
                                    SetColorBlue();
                                    break;
                                case MainConst.STS_STONE:
                                    SetColorGray();
                                    break;
                                default:
                                    SetColorWhite();
                                    break;
                            }
                            // DrawBoss is given val0 = k-j-3 and val2 = mSize*4. The sprite starts
                            // two cells further left than a normal part, is 6 mSize wide and 5
                            // mSize tall, and 4 mSize of that height rises above the cell.
                            DrawBoss("boss", GetBossData(i).ImageName, k - j - 3, k + j - 1, mSize * 4);
                            if(GetBossData(i).IsBattle)
                            {
                                SetColorWhite();
                                DrawPartCommon("battling", k - j - 3, k + j - 1, mSize * 4);
                            }
                        }
                    }
                    //冒険者描画
                    for (int i = 0; i < GetVenturerCount(); i++)
                    {
                        // Every adventurer is checked for every cell, and DrawCharacter keeps only
                        // the one standing on (k, j).
                        DrawCharacter(GetVenturer(i), "venturer", k, j);
                    }
                }
                //X投影
                SetColorWhite();
                // Right frame tile for cell (MaxX, j), just past the row's last column. It is
                // drawn after the row so it overlaps that row's cells.
                DrawPart(map, wall3, GetFloorMaxX() - j - 1, j + GetFloorMaxX(), mSize / 2);
            }

            //-投影-
            //１部屋分左に寄せながら描画
            for (int i = 0; i < GetFloorMaxX() + 2; i++)
            {
                SetColorWhite();
                // Bottom frame row: arguments i-MaxY-2 and i+MaxY-1 are cell (i-1, MaxY), for k
                // from -1 to MaxX. It is drawn last, so it overlaps everything above it.
                DrawPart(map, wall3, i - GetFloorMaxY() - 2, i + GetFloorMaxY() - 1, mSize / 2);
            }
        }
        //フロア描画
        private void DrawFloor()
        {
            // Normal floor drawing: no placement highlight, only the event highlight applies.
            DrawFloor(false);
        }
        //フロア描画
        private void DrawFloorSelect()
        {
            // Floor drawing with the hovered cell, or the placement footprint, tinted red.
            DrawFloor(true);
        }
        //部品描画
        private void DrawPart(String map, String name, int val0, int val1, int val2)
        {
            // Maps a grid offset to screen space. x = mapStartX + mSize*val0 and y = mapStartY +
            // (mSize/2)*val1 - val2. The image is 2 mSize wide and mSize+val2 tall, so a positive
            // val2 extends the image upward. With mSize 32 and cell (2, 1): val0 = 0 and val1 = 3,
            // so a flat tile lands at mapStartX, mapStartY+48.
            DrawImage(LoadImageEx(map, name), mapStartX + mSize * val0, mapStartY - val2 + mSize / 2 * val1, mSize * 2, mSize + val2);
        }
        //部品描画
        private void DrawPart(String map, String name, int val0, int val1)
        {
            // Flat variant: no extra height, the image sits at ground level.
            DrawPart(map, name, val0, val1, 0);
        }
        //キャラクタ描画
        private void DrawCharacter(BattleCharacter bc, String category, int x, int y)
        {
            // Draws nothing unless the character stands on the cell being drawn. This lets
            // DrawFloor call it for every cell and every character.
            if (bc.X == x && bc.Y == y)
            {
                switch (bc.Status)
                {
                    case MainConst.STS_PLYZE:
                        SetColorYellow();
                        break;
                    case MainConst.STS_POISON:
                        SetColor(Color.Purple);
                        break;
                    case MainConst.STS_SLEEP:
                        SetColorBlue();
                        break;
                    case MainConst.STS_STONE:
                        SetColorGray();
                        break;
                    default:
                        SetColorWhite();
                        break;
                }
                // The sprite is 2 mSize square, one mSize above the flat-tile position of (x, y).
                // Among the trailing image arguments, only the second changes, as Direction*60, so
                // each facing picks a different 60-unit band of the image.
                DrawImage(LoadImageEx(category, bc.ImageName), mapStartX + mSize * (x - y - 1), mapStartY - mSize + mSize / 2 * (x + y), mSize * 2, mSize * 2, 0, bc.Direction * 60, 60, 60);
                if (bc.IsBattle)
                {
                    SetColorWhite();
                    // The battle marker is drawn at x+y-3 with a raise of mSize/2, so it floats
                    // about two mSize above the character's cell. Its colour is reset to white so
                    // the status tint does not carry over.
                    DrawPartCommon("battling", x - y - 1, x + y - 3, mSize / 2);
                }
            }
        }
        //ボス描画
        private void DrawBoss(String category, String name, int val0, int val1, int val2)
        {
            // Same placement formula as DrawPart, but 6 mSize wide, for the multi-cell boss
            // sprite.
            DrawImage(LoadImageEx(category, name), mapStartX + mSize * val0, mapStartY - val2 + mSize / 2 * val1, mSize * 6, mSize + val2);
        }
        /// <summary>
        /// Same geometry as DrawPart, but the image is loaded through LoadImageCommon by name
        /// alone, with no map category.
        /// </summary>
        private void DrawPartCommon(String name, int val0, int val1, int val2)
        {
            DrawImage(LoadImageCommon(name), mapStartX + mSize * val0, mapStartY - val2 + mSize / 2 * val1, mSize * 2, mSize + val2);
        }

        //描画
        public override void DrawEffect(GameTime gameTime)
        {
            // Clears to the gray box colour and resets the tint before any text or sprite is
            // drawn.
            DrawPolygon(COLOR_BOX__GLAY);
            SetColorWhite();
            if (GetModeSub1st() != S1_GAMEOVER)
            {
                //共通描画
                DrawCommon(gameTime);
            }
            // The event sub-mode reuses the command view, so command panels stay visible while an
            // event is running.
            switch (GetModeSub1st())
            {
                //メイン描画
                case S1_MAIN:
                    DrawEffectMain(gameTime);
                    break;
                //コマンド描画
                case S1_COMMAND:
                    DrawEffectCommand(gameTime);
                    break;
                //コマンド決定描画
                case S1_EVENT:
                    DrawEffectCommand(gameTime);
                    break;
                //ゲームオーバー
                case S1_GAMEOVER:
                    DrawEffectGameOver();
                    break;
            }
        }

        //共通描画
        private void DrawCommon(GameTime gameTime)
        {
            // Header row at y = 10: game time right-aligned to x 250, then the floor label, mana
            // right-aligned to x 560, then the two list toggles.
            this.DrawStringRight(GetGameEntity().GetGameTimeStr(), 250, 10);
            this.DrawString("地下" + GetFloor().GetFloorNumber() + "階", 265, 10);
            this.DrawStringRight("" + GetGameEntity().Mana, 560, 10);
            // A list label turns gray while its list is shown and stays white while hidden.
            if (this.dispVenturer)
            {
                this.SetColorGray();
            }
            else
            {
                this.SetColorWhite();
            }
            this.DrawString("冒険者リスト", 575, 10);
            if (this.dispMonster)
            {
                SetColorGray();
            }
            else
            {
                SetColorWhite();
            }
            this.DrawString("モンスターリスト", 680, 10);
        }

        //メイン描画
        private void DrawEffectMain(GameTime gameTime)
        {
            //リスト表示スタート座標
            int ys = 36;
            // ys is the running y position. The monster block, when shown, pushes the adventurer
            // block down by its own height.
            if (this.dispMonster)
            {
                SetColorWhite();
                int n = 0;
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomNest(i) || IsRoomBoss(i))
                    {
                        n++;
                    }
                }
                ys += 5;
                this.DrawString("モンスターリスト", 605, ys);
                ys += 20;
                // n counts rows drawn: nest rooms first, then boss rooms, each row 50 pixels below
                // the previous one.
                n = 0;
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomNest(i))
                    {
                        DrawCharacterForList("monster", GetRoomNest(i).GetMonsterData().ImageName, 600, ys + n * 50);
                        DrawString(GetRoomNest(i).GetMonsterData().Name, 660, ys + 15 + n * 50);
                        // Shows current monster count over the nest's maximum for this floor.
                        DrawString(GetRoomNest(i).GetMonsterCount() + "/" + GetRoomNest(i).GetMaxCount(GetFloorNumber()), 665, ys + 30 + n * 50);
                        n++;
                    }
                }
                for (int i = 0; i < GetRoomCount(); i++)
                {
                    if (IsRoomBoss(i))
                    {
                        DrawBossForList("boss", GetRoomBoss(i).GetBossData().ImageName, 600, ys + n * 50);
                        DrawString(GetRoomBoss(i).GetBossData().Name, 660, ys + 15 + n * 50);
                        n++;
                    }
                }
                // Moves ys below the block. With two nests and one boss: ys = 36+5+20 = 61, then
                // 61+12+3*50 = 223. The adventurer heading then lands at 228 and its first row at
                // 248.
                ys += 12 + n * 50;
            }
            if (this.dispVenturer)
            {
                //リスト表示
                ys += 5;
                this.DrawString("冒険者リスト", 605, ys);
                //リスト表示スタート座標
                ys += 20;
                // Adventurer rows use the list index directly, 50 pixels apart, starting below the
                // heading.
                for (var i = 0; i < GetVenturerCount(); i++)
                {
                    //冒険者取得
                    Venturer venturer = GetVenturer(i);
                    DrawCharacterForList("venturer", venturer.ImageName, 600, ys + i * 50);
                    DrawString(venturer.Name, 660, ys + 15 + i * 50);
                }
            }
        }
        //コマンド描画
        private void DrawEffectCommand(GameTime gameTime)
        {
            // Command panels are skipped entirely while the command menu object is null.
            if (blCmd == null) { return; }
            switch (GetModeSub2nd())
            {
                //建築
                case S2_CMD_BUILD:
                    DrawEffectBuild();
                    break;
                //モンスター配置
                case S2_CMD_MONSTER:
                    DrawEffectMonster();
                    break;
                //情報
                case S2_CMD_INFO:
                    DrawEffectInformation();
                    break;
                //オプション
                case S2_CMD_OPTION:
                    DrawEffectOption();
                    break;
            }
        }

        //建築描画
        private void DrawEffectBuild()
        {
            // Shows what mana would remain after building on the hovered cell, at right edge x
            // 790, y 89.
            if (blBld == null) { return; }
            if (IsDefaultModeSub3rd()) { return; }
            int mx = GetMouseOverMeasureX();
            int my = GetMouseOverMeasureY();
            //フロアを囲んでないならば不可
            if (mx == -1 || my == -1)
            {
                SetColorWhite();
                DrawStringRight("" + GetGameEntity().Mana, 790, 89);
            }
            else if (GetFloorNumber() == 1 && GetModeSub3rd() == MainConst.B_STAIR_UP)
            {
                SetColorRed();
                DrawString("CAN'T SET", 660, 89);
            }
            else if (GetFloorNumber() == GetFloorCount() && GetModeSub3rd() == MainConst.B_STAIR_DOWN)
            {
                // A down stair on the deepest floor costs 500 × (floor count + 1). With 3 floors
                // that is 2000. A negative remainder shows LACK MANA instead of a number.
                long m = GetGameEntity().Mana - 500 * (GetFloorCount() + 1);
                if (m < 0)
                {
                    SetColorRed();
                    DrawString("LACK MANA", 660, 89);
                }
                else
                {
                    SetColorWhite();
                    DrawStringRight("" + m, 790, 89);
                }
            }
            else
            {
                SetColorWhite();
                // Any other build is shown as costing 1 mana.
                DrawStringRight("" + (GetGameEntity().Mana - 1), 790, 89);
            }
        }
        //モンスター配置描画
        private void DrawEffectMonster()
        {
            // Sub-mode 4 at its default value shows the selection table. Sub-mode 5 at its default
            // value shows the placement preview on the floor.
            if (blMns == null) { return; }
            if (IsDefaultModeSub3rd()) { return; }
            if (IsDefaultModeSub4th())
            {
                switch (GetModeSub3rd())
                {
                    //Nestルーム描画
                    case S3_MNS_SET:
                        this.DrawString("NAME", 190, MNS_START_Y + 2);
                        this.DrawString("COST", 370, MNS_START_Y + 2);
                        this.DrawString("MANA", 480, MNS_START_Y + 2);
                        this.DrawString("MAX", 610, MNS_START_Y + 2);
                        // Only nests whose maximum count on this floor is above 0 are listed. n
                        // advances only for those, so hidden entries leave no gaps between rows.
                        for (int i = 0, n = 0; i < GetGameEntity().GetRoomNestCount(); i++)
                        {
                            RoomNest rn = GetSelectingRoomNest(i);
                            if (rn.GetMaxCount(GetFloorNumber()) > 0)
                            {
                                int ym = MNS_LIST_Y + n * MNS_LIST_H;
                                SetColorWhite();
                                DrawCharacterForList("monster", rn.GetMonsterData().ImageName, MNS_START_X + 8, ym - 25);
                                DrawString(rn.Name, 190, ym);
                                DrawStringRight("" + rn.Cost, 405, ym);
                                DrawStringRight("" + rn.Mana, 530, ym);
                                DrawStringRight("" + rn.GetMaxCount(GetFloorNumber()), 640, ym);
                                n++;
                            }
                        }
                        break;
                    //Bossルーム描画
                    case S3_MNS_BOSS:
                        this.DrawString("NAME", 200, MNS_START_Y + 2);
                        this.DrawString("COST", 380, MNS_START_Y + 2);
                        this.DrawString("MANA", 530, MNS_START_Y + 2);
                        // The boss table always has exactly four rows.
                        for (int i = 0; i < 4; ++i)
                        {
                            RoomBoss rb = this.GetSelectingRoomBoss(i);
                            int ym = this.MNS_LIST_Y + i * this.MNS_LIST_H;
                            int mana = this.GetRoomBossMana();
                            SetColorWhite();
                            DrawBossForList("boss", rb.GetBossData().ImageName, this.MNS_LIST_X + 3, ym - 25);
                            this.DrawString(rb.Name, 200, ym);
                            // The COST column shows the floor's cost cap, and MANA shows
                            // GetRoomBossMana. Neither varies between rows.
                            this.DrawString(this.GetFloorCostMax().ToString(), 393, ym);
                            this.DrawString(mana.ToString(), 530, ym);
                        }
                        break;
                    //Trapボード描画
                    case S3_MNS_TRAP:
                        this.DrawString("NAME", 200, this.MNS_START_Y + 2);
                        this.DrawString("COST", 350, this.MNS_START_Y + 2);
                        this.DrawString("MANA", 445, this.MNS_START_Y + 2);
                        for (int i = 0; i < this.GetGameEntity().GetRoomTrapCount(); ++i)
                        {
                            int ym = this.MNS_LIST_Y + i * this.MNS_LIST_H;
                            RoomTrap rt = this.GetSelectingRoomTrap(i);
                            SetColorWhite();
                            // Sleep traps are drawn 8 pixels higher than other traps (ym-18
                            // against ym-10).
                            DrawPartForList("part", rt.ImageName, this.MNS_LIST_X + 3, (rt.TrapKind != MainConst.TRAP_SLEEP) ? ym - 10 : ym - 18);
                            this.DrawString(rt.Name, 200, ym);
                            this.DrawString(rt.Cost.ToString(), 363, ym);
                            // Trap mana scales with floor depth: a listed mana of 10 shows as 30
                            // on floor 3.
                            this.DrawStringRight((rt.Mana * GetFloorNumber()).ToString(), 495, ym);
                        }
                        break;
                    //Treasureルーム作成
                    case S3_MNS_TREASURE:
                        this.DrawString("NAME", 200, this.MNS_START_Y + 2);
                        this.DrawString("COST", 350, this.MNS_START_Y + 2);
                        this.DrawString("MANA", 445, this.MNS_START_Y + 2);
                        for (int i = 0; i < this.GetGameEntity().GetRoomTreasureCount(); ++i)
                        {
                            int ym = this.MNS_LIST_Y + i * this.MNS_LIST_H;
                            RoomTreasure rt = this.GetSelectingRoomTreasure(i);
                            SetColorWhite();
                            // The list always shows the suffix-1 image of a treasure room.
                            DrawPartForList("part", rt.ImageName + "1", this.MNS_LIST_X + 3, ym - 17);
                            this.DrawString(rt.Name, 200, ym);
                            this.DrawString(rt.Cost.ToString(), 363, ym);
                            this.DrawStringRight(rt.Mana.ToString(), 495, ym);
                        }
                        break;
                }
                return;
            }
            // The preview appears only while the mouse is over a grid cell. Each room kind is
            // drawn as it will appear on the floor, tinted coral, with the cost and mana result
            // shown beside it.
            if (IsDefaultModeSub5th())
            {
                int x = GetMouseOverMeasureX();
                int y = GetMouseOverMeasureY();
                if (x != -1 && y != -1)
                {
                    SetColor(Color.Coral);
                    switch (GetModeSub3rd())
                    {
                        //Nestルーム作成
                        case S3_MNS_SET:
                            RoomNest rn = GetSelectingRoomNest();
                            if (x != -1 && y != -1)
                            {
                                SetColor(Color.Coral);
                                DrawPart("part", rn.ImageName, x - y - 1, x + y, mSize / 2);
                            }
                            DrawRoomUpdateData(rn);
                            break;
                        //Bossルーム作成
                        case S3_MNS_BOSS:
                            RoomBoss rb = GetSelectingRoomBoss();
                            if (x != -1 && y != -1)
                            {
                                SetColor(Color.Coral);
                                DrawPart("part", rb.ImageName, x - y - 1, x + y, mSize / 2);
                            }
                            DrawRoomUpdateData(rb);
                            break;
                        //Trapルーム作成
                        case S3_MNS_TRAP:
                            RoomTrap rt = GetSelectingRoomTrap();
                            if (x != -1 && y != -1)
                            {
                                SetColor(Color.Coral);
                                // Sleep traps are raised in the preview and other traps are flat,
                                // matching how DrawFloor draws them.
                                if (rt.TrapKind == MainConst.TRAP_SLEEP)
                                {
                                    DrawPart("part", rt.ImageName, x - y - 1, x + y, mSize / 2);
                                }
                                else
                                {
                                    DrawPart("part", rt.ImageName, x - y - 1, x + y);
                                }
                            }
                            DrawRoomUpdateData(rt);
                            break;
                        //Treasureルーム作成
                        case S3_MNS_TREASURE:
                            RoomTreasure rtr = GetSelectingRoomTreasure();
                            if (x != -1 && y != -1)
                            {
                                SetColor(Color.Coral);
                                DrawPart("part", rtr.ImageName + "1", x - y - 1, x + y, mSize / 2);
                            }
                            DrawRoomUpdateData(rtr);
                            break;
                    }
                    // Resets the tint so later drawing is not left coral.
                    SetColorWhite();
                }
            }
        }
        //ルームのフロアにおける更新後のデータを描画する
        // フロアのコストと所持マナを表示する
        private void DrawRoomUpdateData(RoomBase rb)
        {
            // && binds tighter than ||. The panel shows in command mode, or during an event only
            // when that event is E_SET_MONSTER.
            if (GetModeSub1st() == S1_COMMAND || GetModeSub1st() == S1_EVENT && eId == E_SET_MONSTER)
            {
                this.SetColorWhite();
                this.DrawString(rb.Name, 10, 84);
                // With current cost 30, room cost 5 and cap 32, 35 exceeds 32 and COST OVER is
                // shown. Otherwise "new total / cap" is drawn.
                if (this.GetFloorCost() + rb.Cost > this.GetFloorCostMax())
                {
                    this.SetColorRed();
                    this.DrawString("COST OVER", 10, 99);
                }
                else
                {
                    this.SetColorWhite();
                    this.DrawStringRight((this.GetFloorCost() + rb.Cost).ToString(), 68, 99);
                    this.DrawString("/", 70, 99);
                    this.DrawStringRight(this.GetFloorCostMax().ToString(), 148, 99);
                }
                // Shows remaining mana after paying the room's mana, or LACK MANA when the result
                // would be negative.
                if (this.GetGameEntity().Mana - rb.Mana < 0)
                {
                    this.SetColorRed();
                    this.DrawString("LACK MANA", 10, 114);
                }
                else
                {
                    this.SetColorWhite();
                    this.DrawStringRight((this.GetGameEntity().Mana - rb.Mana).ToString(), 148, 114);
                }
            }
        }

        //ラストページ取得
        private int GetLastPage(int max, int size)
        {
            // Returns the zero-based index of the last page. max 10, size 5 gives 2, decremented
            // to 1 since 10 fills pages exactly. max 11 gives 2. max 0 gives 0. size must be
            // nonzero, or the division throws.
            int page = max / size;
            if (max % size == 0 && max > 0)
            {
                page--;
            }
            return page;
        }

        //リスト用キャラクタ画像表示
        private void DrawCharacterForList(String map, String name, int x, int y)
        {
            // Draws a 60×60 list icon, passing the same trailing arguments DrawCharacter would
            // pass for Direction 2.
            DrawImage(LoadImageEx(map, name), x, y, 60, 60, 0, 120, 60, 60);
        }

        //リスト用大型キャラクタ画像表示
        private void DrawBossForList(String map, String name, int x, int y)
        {
            // Draws the 180×180 boss region scaled down into a 60×60 list icon.
            DrawImage(LoadImageEx(map, name), x, y, 60, 60, 0, 0, 180, 180);
        }

        //情報リスト用大型キャラクタ画像表示
        private void DrawBossForInfo(String map, String name, int x, int y)
        {
            // Draws the same 180×180 boss region at full size.
            DrawImage(LoadImageEx(map, name), x, y, 180, 180, 0, 0, 180, 180);
        }

        //リストデータ表示
        private void DrawPartForList(String map, String name, int x, int y)
        {
            // Draws the part image at its natural size, using the overload that takes no width or
            // height.
            DrawImage(LoadImageEx(map, name), x, y);
        }
    }
}
