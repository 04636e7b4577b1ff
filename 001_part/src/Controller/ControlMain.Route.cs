/*
 * Decides each step of a dungeon character's walk and what happens on arrival. Move reads the
 * cells around the character in a small grid and chooses a facing. It draws on the turning-point
 * memory stored on the character, a search priority held in Search, or random draws. It then
 * either calls Progress and, for venturers, rolls floor traps, or raises WaitCount. WaitCount
 * carries over between calls, and higher values unlock turning back and random choices.
 * SetTurningPoint judges from a rotated 3×3 view whether a cell is a junction, IsApproach filters
 * exits there, UseActionCommand spends a spell or item, and ReturnVenturer takes a venturer off
 * its floor.
 */
using System;
using GameCommon;

using MakeDungeon.Character;
using MakeDungeon.Const;
using MakeDungeon.Entity;

namespace MakeDungeon.Controller
{
    /// <summary>
    /// バトルメインクラス
    /// </summary>
    public partial class ControlMain : ControlBase
    {
        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="bc">バトルキャラクタ</param>
        /// <param name="blocks">３×３</param>
        /// <param name="bcX">中心事に対するキャラクタのX</param>
        /// <param name="bcY">中心事に対するキャラクタのY</param>
        /// <param name="frntX">モンスター・ベンチャーが向いている方向</param>
        private void Move(BattleCharacter bc, byte[][] blocks, int bcX, int bcY, int frntX)
        {
            // isMove records that a branch below settled the facing; while it stays false, the
            // fallback block after the venturer and monster branches gets to choose instead. It
            // does not decide whether the character steps: Progress at the end depends on isWait
            // and on what lies ahead.
            bool isMove = false;
            // isWait holds the character in place this call: it blocks the Progress branch at the
            // end, so WaitCount grows by one instead of being reset.
            bool isWait = false;

            //フラグセット
            byte left = (byte)(bc.Direction == MainConst.D_NORTH ? MainConst.D_WEST : bc.Direction - 1);
            // The wrap-around arithmetic treats directions as four consecutive values from D_NORTH
            // to D_WEST, with right as +1 and left as -1. For a direction value of 1 that is
            // neither D_NORTH nor D_WEST, left is 0, right is 2 and back is 3; a value of 3 gives
            // back 1.
            byte right = (byte)(bc.Direction == MainConst.D_WEST ? MainConst.D_NORTH : bc.Direction + 1);
            byte back = (byte)(bc.Direction < 2 ? bc.Direction + 2 : bc.Direction - 2);

            // Venturers steer by the memory kept per turning point (decisions, dead ends, last and
            // selected exits, return direction); monsters only pick at random when standing on a
            // turning point.
            if (!bc.IsMonster())
            {
                //ベンチャー
                Venturer ven = (Venturer)bc;

                //ターニングポイント
                int tpIdx = GetTpIndex(ven);

                //帰っていない
                if (!ven.IsTired() && ven.Floor < ven.AppropriateFloor)
                {
                    //ターニングポイント上
                    if (tpIdx != -1)
                    {
                        //決定進路あり
                        if (bc.IsDecisionDirection(tpIdx))
                        {
                            // Converts the stored absolute direction into a turn relative to the
                            // current facing, wrapped into 0..3. Example: decision 0 while facing
                            // 3 gives -3, then +4 gives 1, the same step as the +1 right turn
                            // above.
                            int relativeDecision = bc.GetDecisionDirection(tpIdx) - bc.Direction;

                            if (relativeDecision < 0)
                            {
                                relativeDecision += 4;
                            }

                            //決定進路に壁なし
                            if (!IsExistWall(bc, blocks, bcX, bcY, frntX, tpIdx, relativeDecision))
                            {
                                // A venturer held on a decided exit turns by how long it has
                                // waited: 6 to 10 turns back, 11 to 15 turns left, over 15 turns
                                // right. isMove stays false, so the fallback block also runs this
                                // call.
                                if (ven.WaitCount > 5)
                                {
                                    if (ven.WaitCount > 15)
                                    {
                                        TurnRight(bc);
                                    }
                                    else if (ven.WaitCount > 10)
                                    {
                                        TurnLeft(bc);
                                    }
                                    else
                                    {
                                        TurnBack(bc);
                                    }
                                }
                                //決定進路は同じ道を進む方向
                                else if (ven.IsExistTurningPointHistory(tpIdx))
                                {
                                    bc.ClearDecision(tpIdx);
                                }
                                else
                                {
                                    // Follows the decision and records the exit through
                                    // UpdateLastSelect, as every exit chosen at a turning point is
                                    // recorded.
                                    bc.Direction = bc.GetDecisionDirection(tpIdx);
                                    bc.UpdateLastSelect(tpIdx);
                                    isMove = true;
                                }
                            }
                        }
                        //決定進路なし
                        else
                        {
                            #region 行き止まり判定

                            // IsDeadEndFlg is raised further down when a turning point's open
                            // exits are all dead ends; on reaching the next undecided turning
                            // point it is applied here through SetDeadEnd(tpIdx) and lowered, so
                            // it is applied only once.
                            if (ven.IsDeadEndFlg)
                            {
                                ven.SetDeadEnd(tpIdx);

                                ven.IsDeadEndFlg = false;
                            }

                            // Strictest pass: IsApproach rejects walls, dead ends, the last exit
                            // taken, occupied cells, selected exits and the way back. The back
                            // cell is always read from column 1 of the row behind, while left and
                            // right use bcX.
                            bool isFrnt = IsApproach(bc, blocks[bcY - 1][frntX], tpIdx, bc.Direction);
                            bool isRight = IsApproach(bc, blocks[bcY][bcX + 1], tpIdx, right);
                            bool isLeft = IsApproach(bc, blocks[bcY][bcX - 1], tpIdx, left);
                            bool isBack = IsApproach(bc, blocks[bcY + 1][1], tpIdx, back);

                            // No exit passed, so the rules are relaxed step by step; each later
                            // pass only runs if the one before found nothing.
                            if (!isFrnt && !isRight && !isLeft && !isBack)
                            {
                                // count is the number of the four directions marked as dead ends,
                                // wallCount the walled neighbours, and turnCount the directions
                                // already marked as selected here.
                                int count = 0;
                                int wallCount = 0;
                                int turnCount = 0;
                                if (blocks[bcY + 1][1] == MainConst.B_WALL)
                                {
                                    wallCount++;
                                }
                                if (blocks[bcY][bcX - 1] == MainConst.B_WALL)
                                {
                                    wallCount++;
                                }
                                if (blocks[bcY][bcX + 1] == MainConst.B_WALL)
                                {
                                    wallCount++;
                                }
                                if (blocks[bcY - 1][frntX] == MainConst.B_WALL)
                                {
                                    wallCount++;
                                }
                                for (byte i = 0; i < 4; i++)
                                {
                                    if (bc.IsDeadEnd(tpIdx, i))
                                    {
                                        count++;
                                    }
                                    if (bc.IsSelectedPoint(tpIdx, i))
                                    {
                                        turnCount++;
                                    }
                                }

                                // Once selected marks are at least as many as the walls, they are
                                // wiped. Example: one wall and one selected exit clears the marks,
                                // so they stop blocking later passes.
                                if (wallCount <= turnCount)
                                {
                                    bc.ClearSelectedDirection(tpIdx);
                                }

                                // When the dead-end marks cover as many directions as are open,
                                // this turning point is exhausted. Example: two walls leave 4 - 2
                                // = 2 open directions, so two dead-end marks raise the flag for
                                // the next turning point. The start point is never flagged.
                                if (count >= 4 - wallCount && !ven.IsStartPoint(tpIdx))
                                {
                                    ven.IsDeadEndFlg = true;
                                }

                                // Second pass: only walls and dead-end marks exclude an exit;
                                // occupancy, selection and last-choice marks are ignored.
                                isFrnt = !bc.IsDeadEnd(tpIdx, bc.Direction) && blocks[bcY - 1][frntX] != MainConst.B_WALL;
                                isRight = !bc.IsDeadEnd(tpIdx, right) && blocks[bcY][bcX + 1] != MainConst.B_WALL;
                                isLeft = !bc.IsDeadEnd(tpIdx, left) && blocks[bcY][bcX - 1] != MainConst.B_WALL;
                                isBack = !bc.IsDeadEnd(tpIdx, back) && blocks[bcY + 1][1] != MainConst.B_WALL;

                                //行き止まりフラグを解除して選択できるか
                                if (!isFrnt && !isRight && !isLeft && !isBack)
                                {
                                    // Third pass: only the recorded return direction, and only if
                                    // it is not a dead end. ClearDeadEnd runs after these checks,
                                    // so it cannot change their result but wipes the marks for
                                    // later visits.
                                    isFrnt = bc.GetReturnDirection(tpIdx) == bc.Direction && !bc.IsDeadEnd(tpIdx, bc.Direction);
                                    isRight = bc.GetReturnDirection(tpIdx) == right && !bc.IsDeadEnd(tpIdx, right);
                                    isLeft = bc.GetReturnDirection(tpIdx) == left && !bc.IsDeadEnd(tpIdx, left);
                                    isBack = bc.GetReturnDirection(tpIdx) == back && !bc.IsDeadEnd(tpIdx, back);

                                    bc.ClearDeadEnd(tpIdx);

                                    #region 行き止まりまで戻った時

                                    // Last resort: the return direction is allowed even if it was
                                    // marked as a dead end.
                                    if (!isFrnt && !isRight && !isLeft && !isBack)
                                    {
                                        isFrnt = bc.GetReturnDirection(tpIdx) == bc.Direction;
                                        isRight = bc.GetReturnDirection(tpIdx) == right;
                                        isLeft = bc.GetReturnDirection(tpIdx) == left;
                                        isBack = bc.GetReturnDirection(tpIdx) == back;
                                    }

                                    #endregion
                                }
                            }

                            #endregion

                            // Also reached after the relaxations fail, for example when the return
                            // direction is not one of the four candidates. The selected marks are
                            // then cleared and the strict IsApproach pass is repeated without
                            // them.
                            if (!isFrnt && !isRight && !isLeft && !isBack)
                            {
                                bc.ClearSelectedDirection(tpIdx);
                                isFrnt = IsApproach(bc, blocks[bcY - 1][frntX], tpIdx, bc.Direction);
                                isRight = IsApproach(bc, blocks[bcY][bcX + 1], tpIdx, right);
                                isLeft = IsApproach(bc, blocks[bcY][bcX - 1], tpIdx, left);
                                isBack = IsApproach(bc, blocks[bcY + 1][1], tpIdx, back);
                            }

                            //進路選択アルゴリズム
                            switch (bc.Search == 5 ? GetRandomNumber() % 4 + 1 : bc.Search)
                            {
                                // Right-first order: right, back, left, then front.
                                case 1:
                                    //右優先探索
                                    if (isRight)
                                    {
                                        TurnRight(ven);

                                        isMove = true;
                                    }
                                    else if (isBack)
                                    {
                                        TurnBack(ven);

                                        isMove = true;
                                    }
                                    else if (isLeft)
                                    {
                                        TurnLeft(ven);

                                        isMove = true;
                                    }
                                    else if (isFrnt)
                                    {

                                        isMove = true;
                                    }
                                    break;
                                // Left-first order: left, back, right, then front.
                                case 2:
                                    //左優先探索
                                    if (isLeft)
                                    {
                                        TurnLeft(ven);

                                        isMove = true;
                                    }
                                    else if (isBack)
                                    {
                                        TurnBack(ven);

                                        isMove = true;
                                    }
                                    else if (isRight)
                                    {
                                        TurnRight(ven);

                                        isMove = true;
                                    }
                                    else if (isFrnt)
                                    {

                                        isMove = true;
                                    }
                                    break;
                                // Front-first, then right, left and back.
                                case 3:
                                    if (isFrnt)
                                    {

                                        isMove = true;
                                    }
                                    else if (isRight)
                                    {
                                        TurnRight(ven);

                                        isMove = true;
                                    }
                                    else if (isLeft)
                                    {
                                        TurnLeft(ven);

                                        isMove = true;
                                    }
                                    else if (isBack)
                                    {
                                        TurnBack(ven);

                                        isMove = true;
                                    }
                                    break;
                                // Front-first, then left, right and back.
                                case 4:
                                    //前優先探索
                                    if (isFrnt)
                                    {

                                        isMove = true;
                                    }
                                    else if (isLeft)
                                    {
                                        TurnLeft(ven);

                                        isMove = true;
                                    }
                                    else if (isRight)
                                    {
                                        TurnRight(ven);

                                        isMove = true;
                                    }
                                    else if (isBack)
                                    {
                                        TurnBack(ven);

                                        isMove = true;
                                    }
                                    break;
                                // Random choice: draws a direction until one is allowed. Each flag
                                // records that its direction was drawn and refused, and the loop
                                // gives up once all four have been refused.
                                case 5:
                                    //ランダム探索
                                    bool rightFlg = false;
                                    bool leftFlg = false;
                                    bool backFlg = false;
                                    bool frntFlg = false;
                                    while (!isMove)
                                    {
                                        switch (GetRandomNumber() % 4)
                                        {
                                            case 0:
                                                if (isRight)
                                                {
                                                    TurnRight(ven);
                                                    isMove = true;
                                                }
                                                else
                                                {
                                                    rightFlg = true;
                                                }
                                                break;
                                            case 1:
                                                if (isLeft)
                                                {
                                                    TurnLeft(ven);
                                                    isMove = true;
                                                }
                                                else
                                                {
                                                    leftFlg = true;
                                                }
                                                break;
                                            case 2:
                                                if (isBack)
                                                {
                                                    TurnBack(ven);
                                                    isMove = true;
                                                }
                                                else
                                                {
                                                    backFlg = true;
                                                }
                                                break;
                                            case 3:
                                                if (isFrnt)
                                                {

                                                    isMove = true;
                                                }
                                                else
                                                {
                                                    frntFlg = true;
                                                }
                                                break;
                                        }
                                        if (rightFlg && leftFlg && backFlg && frntFlg)
                                        {
                                            break;
                                        }
                                    }

                                    break;
                            }

                            // Records the exit taken so this turning point remembers it on the
                            // next visit.
                            if (isMove)
                            {
                                bc.UpdateLastSelect(tpIdx);
                            }
                        }
                    }
                }
                //帰還モード
                else
                {
                    // Return mode acts only for tired venturers. A venturer that is not tired but
                    // has reached its AppropriateFloor gets no choice here and is left to the
                    // fallback block.
                    if (ven.IsTired())
                    {
                        if (tpIdx != -1)
                        {
                            if (!bc.IsClearedReturnDirection(tpIdx))
                            {
                                // Same wrap as for the decided direction. Example: return
                                // direction 1 while facing 2 gives -1, then 3, the same step as
                                // the -1 left turn.
                                int relativeReturn = bc.GetReturnDirection(tpIdx) - bc.Direction;

                                if (relativeReturn < 0)
                                {
                                    relativeReturn += 4;
                                }

                                if (!IsExistWall(bc, blocks, bcX, bcY, frntX, tpIdx, relativeReturn))
                                {
                                    // The way back is taken only if it has no wall, is not marked
                                    // as a dead end and IsSameRoot is false; otherwise the
                                    // fallback block chooses.
                                    if (!bc.IsDeadEnd(tpIdx, bc.GetReturnDirection(tpIdx)))
                                    {
                                        if (!bc.IsSameRoot())
                                        {
                                            bc.Direction = bc.GetReturnDirection(tpIdx);
                                            isMove = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Monsters treat walls, doors, occupied cells and cells where IsExistFrontBoss
                // holds as closed, then draw exits at random with the same give-up rule as the
                // venturer random search.
                if (GetTpIndex(bc) != -1)
                {
                    //ターニングポイント
                    bool isFrnt = blocks[bcY - 1][frntX] != MainConst.B_WALL
                        && !IsExistCharacter(bc, bc.Direction)
                        && !IsExistFrontBoss(bc, bc.Direction)
                        && blocks[bcY - 1][frntX] != MainConst.B_DOOR;

                    bool isRight = blocks[bcY][bcX + 1] != MainConst.B_WALL
                        && !IsExistCharacter(bc, right)
                        && !IsExistFrontBoss(bc, right)
                        && blocks[bcY][bcX + 1] != MainConst.B_DOOR;

                    bool isLeft = blocks[bcY][bcX - 1] != MainConst.B_WALL
                        && !IsExistCharacter(bc, left)
                        && !IsExistFrontBoss(bc, left)
                        && blocks[bcY][bcX - 1] != MainConst.B_DOOR;

                    bool isBack = blocks[bcY + 1][1] != MainConst.B_WALL
                        && !IsExistCharacter(bc, back)
                        && !IsExistFrontBoss(bc, back)
                        && blocks[bcY + 1][1] != MainConst.B_DOOR;

                    // Each flag records a refused draw; once all four directions have been
                    // refused, the monster leaves the choice to the fallback block.
                    bool rightFlg = false;
                    bool leftFlg = false;
                    bool backFlg = false;
                    bool frntFlg = false;
                    while (!isMove)
                    {
                        switch (GetRandomNumber() % 4)
                        {
                            case 0:
                                if (isRight)
                                {
                                    TurnRight(bc);
                                    isMove = true;
                                }
                                else
                                {
                                    rightFlg = true;
                                }
                                break;
                            case 1:
                                if (isLeft)
                                {
                                    TurnLeft(bc);
                                    isMove = true;
                                }
                                else
                                {
                                    leftFlg = true;
                                }
                                break;
                            case 2:
                                if (isBack)
                                {
                                    TurnBack(bc);
                                    isMove = true;
                                }
                                else
                                {
                                    backFlg = true;
                                }
                                break;
                            case 3:
                                if (isFrnt)
                                {

                                    isMove = true;
                                }
                                else
                                {
                                    frntFlg = true;
                                }
                                break;
                        }
                        if (rightFlg && leftFlg && backFlg && frntFlg)
                        {
                            break;
                        }
                    }
                }
            }

            // Fallback for any character whose facing was not settled above: off a turning point,
            // no allowed exit, or a WaitCount turn.
            if (!isMove)
            {
                //行き止まり
                if ((!bc.IsMonster() && blocks[bcY][bcX + 1] == MainConst.B_WALL && blocks[bcY - 1][frntX] == MainConst.B_WALL && blocks[bcY][bcX - 1] == MainConst.B_WALL)
                    || (bc.IsMonster() && (blocks[bcY][bcX + 1] == MainConst.B_WALL || blocks[bcY][bcX + 1] == MainConst.B_DOOR) && (blocks[bcY - 1][frntX] == MainConst.B_WALL || blocks[bcY - 1][frntX] == MainConst.B_DOOR) && (blocks[bcY][bcX - 1] == MainConst.B_WALL || blocks[bcY][bcX - 1] == MainConst.B_DOOR)))
                {
                    // Turns around when nobody stands behind. A venturer also marks the dead end
                    // through SetDeadEnd(), except on stairs; with someone behind, the character
                    // waits instead.
                    if (!IsExistCharacter(bc, back))
                    {
                        if (!bc.IsMonster())
                        {
                            if (blocks[bcY][bcX] != MainConst.B_STAIR_DOWN && blocks[bcY][bcX] != MainConst.B_STAIR_UP)
                            {
                                bc.SetDeadEnd();
                            }
                        }

                        TurnBack(bc);
                    }
                    else
                    {
                        isWait = true;
                    }
                }
                else
                {
                    // Front is open (walls block everyone, doors block only monsters). After more
                    // than 5 waits the facing is redrawn as GetRandomNumber() % 4; otherwise a
                    // character ahead means waiting.
                    if (blocks[bcY - 1][frntX] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY - 1][frntX] != MainConst.B_DOOR))
                    {
                        if (bc.WaitCount > 5)
                        {
                            //待ち時間が長い場合方向をランダムに決める
                            bc.Direction = (byte)(GetRandomNumber() % 4);
                        }
                        else if (IsExistCharacter(bc, bc.Direction))
                        {
                            isWait = true;
                        }
                    }
                    else
                    {
                        // Front is blocked, so a wall-following order is picked. A tired venturer
                        // swaps its order, 1 with 2 and 3 with 4. Example: a right-first explorer
                        // (Search 1) heads back left-first (2), so it follows the opposite wall on
                        // the way back.
                        byte btSearch = bc.Search;
                        if (!bc.IsMonster() && ((Venturer)bc).IsTired())
                        {
                            switch (btSearch)
                            {
                                case 2:
                                    btSearch = 1;
                                    break;
                                case 4:
                                    btSearch = 3;
                                    break;
                                case 3:
                                    btSearch = 4;
                                    break;
                                case 1:
                                    btSearch = 2;
                                    break;
                            }
                        }

                        // More than 5 waits, or Search 5, replaces the order with a random one
                        // from 1 to 4. The test reads bc.Search, so this holds even after the
                        // tired swap.
                        if (bc.WaitCount > 5 || bc.Search == 5)
                        {
                            btSearch = (byte)(GetRandomNumber() % 4 + 1);
                        }

                        switch (btSearch)
                        {
                            // Left-first: left is taken only if the cell behind-left (row bcY+1,
                            // column 0) is blocked, someone is ahead, or a wall is ahead. An open,
                            // free front keeps the facing. Right is tried next, and turning back
                            // needs more than 3 waits.
                            case 2:
                                if (blocks[bcY][bcX - 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX - 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, left))
                                {
                                    if (blocks[bcY + 1][0] == MainConst.B_WALL || (bc.IsMonster() && blocks[bcY + 1][0] == MainConst.B_DOOR) || IsExistCharacter(bc, bc.Direction) || blocks[bcY - 1][frntX] == MainConst.B_WALL)
                                    {
                                        TurnLeft(bc);
                                    }
                                }
                                else if (blocks[bcY - 1][frntX] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY - 1][frntX] != MainConst.B_DOOR) && !IsExistCharacter(bc, bc.Direction))
                                {
                                }
                                else if (blocks[bcY][bcX + 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX + 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, right))
                                {
                                    TurnRight(bc);
                                }
                                else if (bc.WaitCount > 3 && blocks[bcY + 1][1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY + 1][1] != MainConst.B_DOOR) && !IsExistCharacter(bc, back))
                                {
                                    TurnBack(bc);
                                }
                                break;
                            // Right-first mirror: right is taken only if the behind-right cell
                            // (column 2) is a wall, someone is ahead, or the front is blocked.
                            // Then an open front keeps the facing, then left, then back after more
                            // than 3 waits.
                            case 1:
                                if (blocks[bcY][bcX + 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX + 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, right))
                                {
                                    if (blocks[bcY + 1][2] == MainConst.B_WALL || IsExistCharacter(bc, bc.Direction) || blocks[bcY - 1][frntX] == MainConst.B_WALL || (bc.IsMonster() && blocks[bcY - 1][frntX] == MainConst.B_DOOR))
                                    {
                                        TurnRight(bc);
                                    }
                                }
                                else if (blocks[bcY - 1][frntX] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY - 1][frntX] != MainConst.B_DOOR) && !IsExistCharacter(bc, bc.Direction))
                                {
                                }
                                else if (blocks[bcY][bcX - 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX - 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, left))
                                {
                                    TurnLeft(bc);
                                }
                                else if (bc.WaitCount > 3 && blocks[bcY + 1][1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY + 1][1] != MainConst.B_DOOR) && !IsExistCharacter(bc, back))
                                {
                                    TurnBack(bc);
                                }
                                break;
                            // Front-first keeps the facing if it is open and free, else left, else
                            // right, else back once WaitCount exceeds 3.
                            case 4:
                                if (blocks[bcY - 1][frntX] != MainConst.B_WALL && ((!bc.IsMonster() || blocks[bcY - 1][frntX] != MainConst.B_DOOR) && !IsExistCharacter(bc, bc.Direction)))
                                {
                                }
                                else if (blocks[bcY][bcX - 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX - 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, left))
                                {
                                    TurnLeft(bc);
                                }
                                else if (blocks[bcY][bcX + 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX + 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, right))
                                {
                                    TurnRight(bc);
                                }
                                else if (bc.WaitCount > 3 && blocks[bcY + 1][1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY + 1][1] != MainConst.B_DOOR) && !IsExistCharacter(bc, back))
                                {
                                    TurnBack(bc);
                                }
                                break;
                            // Front-first keeps the facing if possible, else right, else left,
                            // else back once WaitCount exceeds 3.
                            case 3:
                                if (blocks[bcY - 1][frntX] != MainConst.B_WALL && ((!bc.IsMonster() || blocks[bcY - 1][frntX] != MainConst.B_DOOR) && !IsExistCharacter(bc, bc.Direction)))
                                {
                                }
                                else if (blocks[bcY][bcX + 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX + 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, right))
                                {
                                    TurnRight(bc);
                                }
                                else if (blocks[bcY][bcX - 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX - 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, left))
                                {
                                    TurnLeft(bc);
                                }
                                else if (bc.WaitCount > 3 && blocks[bcY + 1][1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY + 1][1] != MainConst.B_DOOR) && !IsExistCharacter(bc, back))
                                {
                                    TurnBack(bc);
                                }
                                break;
                            // Acts only when the front is blocked or occupied and WaitCount
                            // exceeds 5. Right, left and back are drawn with GetRandomNumber() % 3
                            // until one is open and free. If all three are refused, the character
                            // waits.
                            case 5:
                                if ((blocks[bcY - 1][frntX] == MainConst.B_WALL || (bc.IsMonster() && blocks[bcY - 1][frntX] == MainConst.B_DOOR) || IsExistCharacter(bc, bc.Direction)) && bc.WaitCount > 5)
                                {
                                    bool isTurn = false;
                                    bool rightFlg = false;
                                    bool leftFlg = false;
                                    bool backFlg = false;
                                    while (!isTurn)
                                    {
                                        switch (GetRandomNumber() % 3)
                                        {
                                            case 0:
                                                if (blocks[bcY][bcX + 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX + 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, right))
                                                {
                                                    TurnRight(bc);
                                                    isTurn = true;
                                                }
                                                else
                                                {
                                                    rightFlg = true;
                                                }
                                                break;
                                            case 1:
                                                if (blocks[bcY][bcX - 1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY][bcX - 1] != MainConst.B_DOOR) && !IsExistCharacter(bc, left))
                                                {
                                                    TurnLeft(bc);
                                                    isTurn = true;
                                                }
                                                else
                                                {
                                                    leftFlg = true;
                                                }
                                                break;
                                            case 2:
                                                if (blocks[bcY + 1][1] != MainConst.B_WALL && (!bc.IsMonster() || blocks[bcY + 1][1] != MainConst.B_DOOR) && !IsExistCharacter(bc, back))
                                                {
                                                    TurnBack(bc);
                                                    isTurn = true;
                                                }
                                                else
                                                {
                                                    backFlg = true;
                                                }
                                                break;
                                        }
                                        if (rightFlg && leftFlg && backFlg)
                                        {
                                            isWait = true;
                                            isTurn = true;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // A turn made by the fallback on a turning point is still recorded as the last
            // selection there.
            if (!isMove && GetTpIndex(bc) != -1)
            {
                bc.UpdateLastSelect(GetTpIndex(bc));
            }

            // A monster facing a boss does not step, and its WaitCount jumps by 5, so the next
            // call already passes the "more than 5 waits" thresholds.
            if (bc.IsMonster() && IsExistFrontBoss(bc))
            {
                bc.WaitCount += 5;
            }
            else if (!isWait && !IsWall(bc) && (!IsExistCharacter(bc, bc.Direction) || (!bc.IsMonster() && ((Venturer)bc).IsTired() && IsExistCharacter(bc, bc.Direction))))
            {
                // Step condition: not waiting, IsWall false, and either no character ahead or a
                // tired venturer. Tired venturers step even with someone in front. Stepping resets
                // WaitCount to 0 before Progress moves the character.
                bc.WaitCount = 0;

                Progress(bc);

                if (!bc.IsMonster())
                {
                    // Only venturers trigger traps. The loop bound GetRoomCount(bc.Floor) is
                    // re-read each pass, which is why a pit stops the scan below.
                    for (int i = 0; i < GetRoomCount(bc.Floor); i++)
                    {
                        // A trap fires when its room is a trap at the character's cell, IsPastTime
                        // holds, and Motion + (Floor + 1) * 0.5 beats GetRandomNumber() % 100.
                        // Example: Motion 20 on floor 3 gives 22, so a drawn 21 fires and 22 does
                        // not.
                        if (GetRoom(bc.Floor, i).IsTrap() && GetRoom(bc.Floor, i).X == bc.X && GetRoom(bc.Floor, i).Y == bc.Y && GetRoom(bc.Floor, i).IsPastTime() && (GetRoomTrap(bc.Floor, i).Motion + (bc.Floor + 1) * 0.5 > GetRandomNumber() % 100))
                        {
                            // trapFloor keeps the floor the trap fired on, since a pit changes
                            // bc.Floor before the trap timer is reset.
                            int trapFloor = bc.Floor;
                            switch (GetRoomTrap(bc.Floor, i).TrapKind)
                            {
                                case MainConst.TRAP_DAMAGE:		//一般床ダメージ
                                    // Damage grows with depth. Example: Power 5 on floor 2 takes 5
                                    // * 3 = 15 Hp.
                                    bc.Hp -= (short)(GetRoomTrap(bc.Floor, i).Power * (bc.Floor + 1));
                                    break;
                                case MainConst.TRAP_PIT:		//落とし穴
                                    bc.Hp -= (short)(GetRoomTrap(bc.Floor, i).Power * (bc.Floor + 1));
                                    trapFloor = bc.Floor;
                                    // The venturer is taken out of the current floor's list before
                                    // Floor is incremented and added to the next floor's list,
                                    // keeping the same X and Y.
                                    GetFloor().RemoveVenturer((Venturer)bc, bc.Floor);
                                    bc.Floor += 1;
                                    GetFloor().AddVenturer((Venturer)bc, bc.Floor);
                                    break;
                                case MainConst.TRAP_POIZON:		//毒床
                                    bc.Status = MainConst.STS_POISON;
                                    // Poison duration scales with depth like damage; the other
                                    // status traps below use Period unchanged.
                                    bc.AbnormalCount = (short)(GetRoomTrap(bc.Floor, i).Period * (bc.Floor + 1));
                                    break;
                                case MainConst.TRAP_PLYZE:		//眠あり
                                    bc.Status = MainConst.STS_PLYZE;
                                    bc.AbnormalCount = GetRoomTrap(bc.Floor, i).Period;
                                    break;
                                case MainConst.TRAP_SLEEP:		//炎
                                    bc.Status = MainConst.STS_SLEEP;
                                    bc.AbnormalCount = GetRoomTrap(bc.Floor, i).Period;
                                    break;
                                case MainConst.TRAP_STONE:		//麻痺床
                                    bc.Status = MainConst.STS_STONE;
                                    bc.AbnormalCount = GetRoomTrap(bc.Floor, i).Period;
                                    break;
                            }
                            // Resets the timer of the trap that fired. For a pit, trapFloor points
                            // at the old floor, not at a room with the same index on the new one.
                            GetRoomTrap(trapFloor, i).ResetTime();
                            //落とし穴で落ちた先の階の部屋は調べない
                            if (trapFloor != bc.Floor)
                            {
                                // After a fall, bc.Floor already names the new floor, so the scan
                                // stops instead of checking that floor's rooms by the same index.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Any held or blocked step counts one more wait, feeding the thresholds above
                // (more than 3, 5, 10 and 15).
                bc.WaitCount += 1;
            }
        }

        /// <summary>
        /// ターニングポイント設定
        /// </summary>
        /// <param name="bc">バトルキャラクタ</param>
        private void SetTurningPoint(BattleCharacter bc)
        {
            // Nothing is recorded if the cell is already a turning point, lies outside the floor
            // bounds, or belongs to a tired venturer.
            if (GetTpIndex(bc) != -1 || bc.X < 0 || bc.X >= GetFloorMaxX(bc.Floor) || bc.Y < 0 || bc.Y >= GetFloorMaxY(bc.Floor) || (!bc.IsMonster() && ((Venturer)bc).IsTired()))
            {
                return;
            }

            if (!bc.IsMonster())
            {
                if (GetTpIndex(bc) == -1)
                {
                    // For venturers, stair cells always become turning points, whatever walls
                    // surround them.
                    if (GetFloorPart(bc.Floor, bc.X, bc.Y) == MainConst.B_STAIR_DOWN || GetFloorPart(bc.Floor, bc.X, bc.Y) == MainConst.B_STAIR_UP)
                    {
                        bc.AddTurningPoint();
                        return;
                    }
                }
            }

            if (GetTpIndex(bc) == -1)
            {
                // Builds a 3×3 view rotated to the facing: row 0 is ahead, row 2 behind, column 0
                // left, column 2 right. Cells outside the floor read as walls. Example: facing
                // east, blocks[0][1] is (X+1, Y) and blocks[1][0] is (X, Y-1).
                byte[][] blocks = new byte[3][];

                for (int y = 0; y < 3; y++)
                {
                    blocks[y] = new byte[3];
                    for (int x = 0; x < 3; x++)
                    {
                        switch (bc.Direction)
                        {
                            case MainConst.D_NORTH:
                                if (bc.X - 1 + x < 0 || bc.X - 1 + x >= GetFloorMaxX(bc.Floor) || bc.Y - 1 + y < 0 || bc.Y - 1 + y >= GetFloorMaxY(bc.Floor))
                                {
                                    blocks[y][x] = MainConst.B_WALL;
                                }
                                else
                                {
                                    blocks[y][x] = GetFloorPart(bc.Floor, bc.X - 1 + x, bc.Y - 1 + y);
                                }
                                break;
                            case MainConst.D_EAST:
                                if (bc.X + 1 - y < 0 || bc.X + 1 - y >= GetFloorMaxX(bc.Floor) || bc.Y - 1 + x < 0 || bc.Y - 1 + x >= GetFloorMaxY(bc.Floor))
                                {
                                    blocks[y][x] = MainConst.B_WALL;
                                }
                                else
                                {
                                    blocks[y][x] = GetFloorPart(bc.Floor, bc.X + 1 - y, bc.Y - 1 + x);
                                }
                                break;
                            case MainConst.D_SOUTH:
                                if (bc.X + 1 - x < 0 || bc.X + 1 - x >= GetFloorMaxX(bc.Floor) || bc.Y + 1 - y < 0 || bc.Y + 1 - y >= GetFloorMaxY(bc.Floor))
                                {
                                    blocks[y][x] = MainConst.B_WALL;
                                }
                                else
                                {
                                    blocks[y][x] = GetFloorPart(bc.Floor, bc.X + 1 - x, bc.Y + 1 - y);
                                }
                                break;
                            case MainConst.D_WEST:
                                if (bc.X - 1 + y < 0 || bc.X - 1 + y >= GetFloorMaxX(bc.Floor) || bc.Y + 1 - x < 0 || bc.Y + 1 - x >= GetFloorMaxY(bc.Floor))
                                {
                                    blocks[y][x] = MainConst.B_WALL;
                                }
                                else
                                {
                                    blocks[y][x] = GetFloorPart(bc.Floor, bc.X - 1 + y, bc.Y + 1 - x);
                                }
                                break;
                        }
                    }
                }
                // wallCount counts the four side cells that are blocked, with doors blocking
                // monsters only. n counts the four diagonal corners that are walls; doors never
                // count for n.
                int wallCount = 0;			//壁判定の数
                int n = 0;			//無効な数
                if (blocks[1][2] == MainConst.B_WALL || (bc.IsMonster() && blocks[1][2] == MainConst.B_DOOR))
                {
                    wallCount++;
                }
                if (blocks[1][0] == MainConst.B_WALL || (bc.IsMonster() && blocks[1][0] == MainConst.B_DOOR))
                {
                    wallCount++;
                }
                if (blocks[0][1] == MainConst.B_WALL || (bc.IsMonster() && blocks[0][1] == MainConst.B_DOOR))
                {
                    wallCount++;
                }
                if (blocks[2][1] == MainConst.B_WALL || (bc.IsMonster() && blocks[2][1] == MainConst.B_DOOR))
                {
                    wallCount++;
                }

                if (blocks[0][0] == MainConst.B_WALL)
                {
                    n++;
                }
                if (blocks[0][2] == MainConst.B_WALL)
                {
                    n++;
                }
                if (blocks[2][0] == MainConst.B_WALL)
                {
                    n++;
                }
                if (blocks[2][2] == MainConst.B_WALL)
                {
                    n++;
                }

                // A junction needs at most one blocked side and at least two wall corners.
                // Examples: a corridor with walls left and right has wallCount 2 and is skipped.
                // An open crossing with four wall corners gives wallCount 0 and n 4, and is
                // recorded.
                if (wallCount + n < 6 && wallCount < 2 && n > 1)
                {
                    // With a total of 3, the single blocked side plus two corners can form a full
                    // row or column of wall, which is not counted. Example: wall ahead with both
                    // front corners fills row 0, so no turning point is added.
                    if (wallCount + n == 3)
                    {
                        //壁３つT字
                        if ((blocks[0][0] == MainConst.B_WALL && blocks[0][1] == MainConst.B_WALL && blocks[0][2] == MainConst.B_WALL) || (blocks[0][0] == MainConst.B_WALL && blocks[1][0] == MainConst.B_WALL && blocks[2][0] == MainConst.B_WALL) || (blocks[2][0] == MainConst.B_WALL && blocks[2][1] == MainConst.B_WALL && blocks[2][2] == MainConst.B_WALL))
                        {
                            return;
                        }
                        else if (blocks[0][2] == MainConst.B_WALL && blocks[1][2] == MainConst.B_WALL && blocks[2][2] == MainConst.B_WALL)
                        {
                            return;
                        }
                    }
                    // With a total of 4, a full wall side plus the wall on the opposite side cell
                    // is rejected in the same way.
                    if (wallCount + n == 4)
                    {
                        //壁４つ十字
                        if ((blocks[0][0] == MainConst.B_WALL && blocks[0][1] == MainConst.B_WALL && blocks[0][2] == MainConst.B_WALL && blocks[2][1] == MainConst.B_WALL) || (blocks[0][0] == MainConst.B_WALL && blocks[1][0] == MainConst.B_WALL && blocks[2][0] == MainConst.B_WALL && blocks[1][2] == MainConst.B_WALL) || (blocks[2][0] == MainConst.B_WALL && blocks[2][1] == MainConst.B_WALL && blocks[2][2] == MainConst.B_WALL && blocks[0][1] == MainConst.B_WALL))
                        {
                            return;
                        }
                        else if (blocks[0][2] == MainConst.B_WALL && blocks[1][2] == MainConst.B_WALL && blocks[2][2] == MainConst.B_WALL && blocks[1][0] == MainConst.B_WALL)
                        {
                            return;
                        }
                    }

                    // Monsters repeat the same rejections with doors counted as walls along the
                    // full side; the single opposite cell in the total-4 tests must still be a
                    // wall.
                    if (bc.IsMonster())
                    {
                        if (wallCount + n == 3)
                        {
                            //壁３つT字
                            if (((blocks[0][0] == MainConst.B_WALL || blocks[0][0] == MainConst.B_DOOR) && (blocks[0][1] == MainConst.B_WALL || blocks[0][1] == MainConst.B_DOOR) && (blocks[0][2] == MainConst.B_WALL || blocks[0][2] == MainConst.B_DOOR)) || ((blocks[0][0] == MainConst.B_WALL || blocks[0][0] == MainConst.B_DOOR) && (blocks[1][0] == MainConst.B_WALL || blocks[1][0] == MainConst.B_DOOR) && (blocks[2][0] == MainConst.B_WALL || blocks[2][0] == MainConst.B_DOOR)) || ((blocks[2][0] == MainConst.B_WALL || blocks[2][0] == MainConst.B_DOOR) && (blocks[2][1] == MainConst.B_WALL || blocks[2][1] == MainConst.B_DOOR) && (blocks[2][2] == MainConst.B_WALL || blocks[2][2] == MainConst.B_DOOR)))
                            {
                                return;
                            }
                            else if ((blocks[0][2] == MainConst.B_WALL || blocks[0][2] == MainConst.B_DOOR) && (blocks[1][2] == MainConst.B_WALL || blocks[1][2] == MainConst.B_DOOR) && (blocks[2][2] == MainConst.B_WALL))
                            {
                                return;
                            }
                            else if ((blocks[0][2] == MainConst.B_WALL || blocks[0][2] == MainConst.B_DOOR) && (blocks[1][2] == MainConst.B_WALL || blocks[1][2] == MainConst.B_DOOR) && blocks[2][2] == MainConst.B_DOOR)
                            {
                                return;
                            }
                        }
                        if (wallCount + n == 4)
                        {
                            //壁４つ十字
                            if (((blocks[0][0] == MainConst.B_WALL || blocks[0][0] == MainConst.B_DOOR) && (blocks[0][1] == MainConst.B_WALL || blocks[0][1] == MainConst.B_DOOR) && (blocks[0][2] == MainConst.B_WALL || blocks[0][2] == MainConst.B_DOOR) && blocks[2][1] == MainConst.B_WALL) || ((blocks[0][0] == MainConst.B_WALL || blocks[0][0] == MainConst.B_DOOR) && (blocks[1][0] == MainConst.B_WALL || blocks[1][0] == MainConst.B_DOOR) && (blocks[2][0] == MainConst.B_WALL || blocks[2][0] == MainConst.B_DOOR) && blocks[1][2] == MainConst.B_WALL) || ((blocks[2][0] == MainConst.B_WALL || blocks[2][0] == MainConst.B_DOOR) && (blocks[2][1] == MainConst.B_WALL || blocks[2][1] == MainConst.B_DOOR) && (blocks[2][2] == MainConst.B_WALL || blocks[2][2] == MainConst.B_DOOR) && blocks[0][1] == MainConst.B_WALL))
                            {
                                return;
                            }
                            else if ((blocks[0][2] == MainConst.B_WALL || blocks[0][2] == MainConst.B_DOOR) && (blocks[1][2] == MainConst.B_WALL || blocks[1][2] == MainConst.B_DOOR) && (blocks[2][2] == MainConst.B_WALL || blocks[2][2] == MainConst.B_DOOR) && blocks[1][0] == MainConst.B_WALL)
                            {
                                return;
                            }
                        }
                    }
                    //十字　T字判定
                    bc.AddTurningPoint();

                    return;
                }
                else if (wallCount == 1 && n == 2)
                {
                    //右壁左曲がり角　左壁右曲がり角 or 後ろ壁左右曲がり角　or　前壁左右曲がり角
                    if ((blocks[0][1] == MainConst.B_WALL && (blocks[2][0] == MainConst.B_WALL || blocks[2][2] == MainConst.B_WALL)) || (blocks[1][0] == MainConst.B_WALL && (blocks[0][2] == MainConst.B_WALL || blocks[2][2] == MainConst.B_WALL)) || (blocks[1][2] == MainConst.B_WALL && (blocks[0][0] == MainConst.B_WALL || blocks[2][0] == MainConst.B_WALL)) || (blocks[2][1] == MainConst.B_WALL && (blocks[0][0] == MainConst.B_WALL || blocks[0][2] == MainConst.B_WALL)))
                    {
                        bc.AddTurningPoint();
                    }
                }
            }
        }

        /// <summary>
        /// 直進経路判定
        /// </summary>
        /// <param name="bc">バトルキャラクタ</param>
        /// <param name="block">ブロック</param>
        /// <param name="tpIdx">ターニングポイントインデックス</param>
        /// <param name="d">方向キー</param>
        /// <returns></returns>
        private bool IsApproach(BattleCharacter bc, byte block, int tpIdx, byte d)
        {
            // An exit is approachable only if every check below passes; the first failing check
            // decides. Doors are not tested here, so only walls close an exit.
            if (block == MainConst.B_WALL)
            {
                //ブロックが壁
                return false;
            }

            // Marked as a dead end for this turning point.
            if (bc.IsDeadEnd(tpIdx, d))
            {
                //行き止まり
                return false;
            }

            // Rejects the exit last taken from this turning point, which keeps the venturer from
            // repeating its previous choice.
            if (bc.IsLastSelect(tpIdx, d))
            {
                //最後に選択
                return false;
            }

            // Rejects a direction where another character stands.
            if (IsExistCharacter(bc, d))
            {
                //キャラクタが存在
                return false;
            }

            // Rejects an exit already marked as selected; Move clears these marks when they block
            // every exit.
            if (bc.IsSelectedPoint(tpIdx, d))
            {
                //進路選択が設定されている
                return false;
            }

            // Rejects the way back except at a start point, where the return direction is allowed.
            if (!bc.IsStartPoint(tpIdx) && bc.IsReturnDirection(tpIdx, d))
            {
                //逆戻りフラグ（スタートポイントでは判定をスキップ）
                return false;
            }
            // All checks passed.
            return true;
        }

        /// <summary>
        /// アクションコマンド使用
        /// </summary>
        /// <param name="ven">ベンチャー</param>
        /// <param name="kind">アクションコマンド種別</param>
        /// <returns>行動の可不可</returns>
        private bool UseActionCommand(Venturer ven, byte kind)
        {
            //ベンチャー所持
            int itemIdx = ven.GetItemIndex(kind);
            // Both lookups use the same action kind; a spell is preferred when one exists and can
            // be paid for.
            int magicIdx = ven.GetMagicIndex(kind);

            // MP is charged here, before the effect runs. Example: Mp 10 and Price 10 leaves 0 and
            // is allowed; Price 11 is refused and magicIdx is reset.
            if (magicIdx != -1 && ven.Mp - ven.GetMagic(magicIdx).Price >= 0)
            {
                ven.Mp -= (short)ven.GetMagic(magicIdx).Price;
            }
            else
            {
                magicIdx = -1;
            }

            // When neither a payable spell nor an item exists, nothing happens and false is
            // returned.
            if (itemIdx != -1 || magicIdx != -1)
            {
                //実行
                ActionCommand ac = magicIdx != -1 ? ven.GetMagic(magicIdx) : ven.GetItem(itemIdx);
                switch (kind)
                {
                    // Heals the larger of Power and Power percent of HpMax, capped at HpMax.
                    // Example: Power 30 with HpMax 200 heals 60; with HpMax 50 it heals 30.
                    case MainConst.ACTION_HP:
                        //回復
                        ven.Hp += (short)(ac.Power < ac.Power * ven.HpMax / 100 ? ac.Power * ven.HpMax / 100 : ac.Power);
                        if (ven.Hp > ven.HpMax)
                        {
                            ven.Hp = ven.HpMax;
                        }
                        break;
                    case MainConst.ACTION_LAST_FLOOR:
                        //転移
                        for (int i = 0; i < ven.GetTurningPointCount(); i++)
                        {
                            // Each start point whose floor is at least the current one qualifies,
                            // while AppropriateFloor is at least the current Floor. Floor changes
                            // inside the loop, so later matches are checked against the new value
                            // and the last match wins.
                            if (ven.IsStartPoint(i) && ven.GetTPFloor(i) >= ven.Floor && ven.AppropriateFloor >= ven.Floor)
                            {
                                ven.Floor = ven.GetTPFloor(i);
                                ven.X = ven.GetTPX(i);
                                ven.Y = ven.GetTPY(i);
                            }
                        }
                        // Adds the venturer to its new floor's list, then removes it from floor
                        // 0's list.
                        AddVenturer(ven, ven.Floor);

                        RemoveVenturer(ven, 0);
                        break;
                    case MainConst.ACTION_RETURN:
                        //帰還
                        ReturnVenturer(ven);
                        break;
                    case MainConst.ACTION_FATIGUE:
                        //疲労回復
                        ven.Fatigue -= (short)(ac.Power < ac.Power * ven.FatigueMax / 100
                            ? ac.Power * ven.FatigueMax / 100
                            : ac.Power);

                        if (ven.Fatigue < 0)
                        {
                            ven.Fatigue = 0;
                        }
                        break;
                    case MainConst.ACTION_POIZON:
                        //解除魔法
                        ven.AbnormalCount = 0;
                        ven.Status = MainConst.STS_NORMAL;
                        break;
                }

                //消費
                if (magicIdx == -1 && itemIdx != -1)
                {
                    // Items are consumed only when no spell was used; a paid spell leaves the item
                    // in place.
                    ven.RemoveItem(itemIdx);
                }
                // true means the action was carried out.
                return true;
            }
            return false;
        }

        /// <summary>
        /// ベンチャー帰還処理
        /// </summary>
        /// <param name="ven">ベンチャー</param>
        private void ReturnVenturer(Venturer ven)
        {
            // A returning venturer is set to rest with its return counter reset.
            ven.Status = MainConst.STS_REST;
            ven.ReturnCount = 0;
            // IsGoAppropriateFloor decides the record: arriving bumps ArriveCount and resets the
            // death and miss counters; otherwise only DisarriveCount grows.
            if (ven.IsGoAppropriateFloor)
            {
                ven.ArriveCount++;
                ven.DeadCount = 0;
                ven.DisarriveCount = 0;
            }
            else
            {
                ven.DisarriveCount++;
            }
            ven.MoveCount = 0;

            // The game-wide DeadCount is reset on every return, whether or not the venturer
            // reached its floor.
            GetGameEntity().DeadCount = 0;

            // Forgets visited turning points, so decisions are followed again on the next trip.
            ven.ClearTurningPointHistory();

            // Runs last, so it uses the venturer's final Floor to remove it from that floor's
            // list.
            RemoveVenturer(ven, ven.Floor);
        }
    }
}
