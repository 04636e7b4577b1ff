/*
 * Handles input for several sub-screens of the main dungeon screen: placing and deleting
 * facilities (nests, traps, treasure, boss rooms), browsing floor and adventurer info, options for
 * save, load, title and settings, the game-over wait and scripted tutorial events. Each Update
 * method builds its side ButtonList when it is null, then branches on how deep the nested sub-mode
 * stack is. The shallowest default level picks a menu entry, the next handles list clicks and
 * validation, and the deepest handles map placement or confirmation. Frames without a click call
 * the ChangeSelect helpers to refresh button highlights, and most state changes are followed by
 * UpdatePolygon to redraw. The fields bPage, bIndex, sIndex, infoFloor, confirmMsg and the
 * eId/eLine/eCount event cursor carry choices between calls, so they are reset whenever their mode
 * is left.
 */
using System;
using System.Collections;
using MakeDungeon;
using MakeDungeon.Const;
using GameCommon.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameCommon;

namespace MakeDungeon.Controller
{
	/// <summary>
	/// Main画面のコントロールを行います。
	/// </summary>
	public partial class ControlMain : ControlBase
	{
		/// <summary>
		/// モンスター情報画面での処理を行います。
		/// </summary>
		private void UpdateMonster()
		{
			// 初期化
			if (blMns == null)
			{
				// The facility menu is built only while blMns is null, so its layout stays fixed
				// until it is set back to null when the second-level mode returns to 0.
				blMns = new ButtonList(90, 35);
				blMns.SetButton(S3_MNS_SET, "召喚", 5, 85);
				blMns.SetButton(S3_MNS_TRAP, "罠", 5, 125);
				blMns.SetButton(S3_MNS_TREASURE, "宝箱", 5, 165);
				// Every fourth floor gets an extra boss button, which pushes delete and back 40
				// pixels down; for example floor 8 shows the boss entry and floor 6 does not.
				if (GetFloorNumber() % 4 == 0)
				{
					blMns.SetButton(S3_MNS_BOSS, "ボス", 5, 205);
					blMns.SetButton(S3_MNS_DELETE, "削除", 5, 245);
					blMns.SetButton(0, "戻る", 5, 285);
				}
				else 
				{
					blMns.SetButton(S3_MNS_DELETE, "削除", 5, 205);
					blMns.SetButton(0, "戻る", 5, 245);
				}
				UpdatePolygon();
			}

			// 選択処理
			if (IsDefaultModeSub3rd())
			{
				// A new entry choice starts its list on the first page with nothing picked.
				UpdateSelect3rd(blMns);
				bPage = 0;
				bIndex = -1;
				if (GetModeSub2nd() == 0)
				{
					// Dropping the menu here makes the next visit rebuild it, so the boss button
					// matches whatever floor is current then.
					blMns = null;
				}

				// Delete needs no list pick, so it goes straight on to the map-click stage.
				if (GetModeSub3rd() == S3_MNS_DELETE)
				{
					SelectModeSub4th();
				}
			}
			else if (IsDefaultModeSub4th())
			{
			
				// IsClickReturnButton returns false for every input, so in practice only a right
				// click takes this cancel path.
				if (IsClickRB() || (IsClickLB() && IsClickReturnButton()))
				{
					PlaySEClick();
					
					ClearModeSub3rd();
					UpdatePolygon();
					return;
				}
				else if (IsClickLB())
				{
					// 目次
					if (UpdateMainCommand())
					{
						// A top command bar click was handled by UpdateMainCommand, so the list
						// state is reset and the rest of this frame is skipped.
						bPage = 0;
						bIndex = -1;
						return;
					}

					// The entry is captured before ClickButton3rd, which may switch the
					// third-level mode, so the two can be compared afterwards.
					Byte posKind = GetModeSub3rd();
					// 選択中の目次を操作
					if (!ClickButton3rd(blMns))
					{
						// The click missed the side buttons, so it is read as a pick from the list
						// of the current entry; each kind is checked for mana and floor cost, and
						// a failure shows a message and stays at this level.
						switch (GetModeSub3rd())
						{
							case S3_MNS_BOSS:
								// ボス
								bIndex = GetBossIndex();
								// -1 means no list entry was under the click; the step ends
								// quietly.
								if (bIndex == -1) 
								{
									break;
								}
								
								// マナチェック
								if (GetGameEntity().Mana - GetRoomBossMana() < 0)
								{
									SetErrorMessage("マナが不足しています。");
									return;
								}
								// コストチェック
								if (GetFloorCost() + GetFloorCostMax() > GetFloorCostMax())
								{
									SetErrorMessage("コストを超えています。");
									return;
								}
								SelectModeSub4th();
								UpdatePolygon();
								break;
							// For nests the paging bar is tested first; a page move ends the step,
							// and button 0 on the paging bar leaves the entry and resets the list.
							case S3_MNS_SET:
								// 召喚(モンスター)
								if (UpdateMonsterList() || GetButtonId(blLpg) == 0)
								{
									if (GetButtonId(blLpg) == 0)
									{
										ClearModeSub3rd();
										bPage = 0;
										bIndex = -1;
										UpdatePolygon();
									}
									break;
								}
								
								// 部屋情報取得
								bIndex = GetMonsterIndex();
								// Only a hit on a nest row gets past this point, into the mana,
								// cost and floor checks.
								if (bIndex == -1)
								{
									break;
								}
								// マナチェック
								if (GetGameEntity().Mana - GetSelectingRoomNest().Mana < 0)
								{
									SetErrorMessage("マナが不足しています。");
									return;
								}
								// コストチェック
								if (GetFloorCost() + GetSelectingRoomNest().Cost > GetFloorCostMax())
								{
									SetErrorMessage("コストを超えています。");
									return;
								}
								// 設置フロアチェック
								if (GetSelectingRoomNest().GetMaxCount(GetFloorNumber()) < 1)
								{
									// A maximum count below 1 for the current floor means this
									// nest kind may not be placed on this floor at all.
									SetErrorMessage("この階には設置できません。");
									return;
								}
								// All checks passed, so the chosen index in bIndex is kept for the
								// map-placement stage.
								SelectModeSub4th();
								UpdatePolygon();
								break;
							case S3_MNS_TRAP:
								// 罠
								bIndex = GetTrapIndex();
								if (bIndex == -1)
								{
									break;
								}
								// マナチェック
								if (GetGameEntity().Mana - GetSelectingRoomTrap().Mana < 0)
								{
									SetErrorMessage("マナが不足しています。");
									return;
								}
								// コストチェック
								if (GetFloorCost() + GetSelectingRoomTrap().Cost > GetFloorCostMax())
								{
									SetErrorMessage("コストを超えています。");
									return;
								}
								SelectModeSub4th();
								UpdatePolygon();
								break;
							case S3_MNS_TREASURE:
								// 宝箱
								bIndex = GetTreasureIndex();
								if (bIndex == -1)
								{
									break;
								}
								// マナチェック
								if (GetGameEntity().Mana - GetSelectingRoomTreasure().Mana < 0)
								{
									SetErrorMessage("マナが不足しています。");
									return;
								}
								// コストチェック
								if (GetFloorCost() + GetSelectingRoomTreasure().Cost > GetFloorCostMax())
								{
									SetErrorMessage("コストを超えています。");
									return;
								}
								SelectModeSub4th();
								UpdatePolygon();
								break;
						}
					}
					else 
					{
						// 選択中以外の目次をクリック
						if (posKind != GetModeSub3rd())
						{
							// Another side entry was clicked: the list restarts, button 0 leaves
							// the facility menu, and delete goes straight to map clicks.
							bPage = 0;
							bIndex = -1;
							// 目次の設定
							if (GetModeSub3rd() == 0)
							{
								ClearModeSub2nd();
							}
							else if (GetModeSub3rd() == S3_MNS_DELETE)
							{
								SelectModeSub4th();
							}
							UpdatePolygon();
							return;
						}

						// Clicking the entry already selected only redraws.
						UpdatePolygon();
					}
				}
				else
				{
					// Without a click only hover highlights on the command bar, the facility menu
					// and the list are updated.
					ChangeSelectBLCmd();
					ChangeSelectBLMns();
					ChangeSelectIndex();
				}
				return;
			}
			else if (IsDefaultModeSub5th())
			{
				// 取消し
				if (IsClickRB() || (IsClickLB() && IsClickReturnButton()))
				{
					// Cancelling placement steps back one level but keeps the picked item in
					// bIndex.
					ClearModeSub4th();
					UpdatePolygon();
					return;
				}
				// 設置
				else if (IsClickLB())
				{
					// ended decides the end of the frame: false lets the click scroll the map via
					// UpdateFloorMove, true redraws. It stays false for delete and for clicks off
					// a corridor.
					bool ended = false;

					// 配置情報取得
					Int32 mouseX = GetMouseOverMeasureX();
					Int32 mouseY = GetMouseOverMeasureY();
					// -1 on either axis means the pointer is outside the floor grid.
					if (mouseX != -1 && mouseY != -1)
					{
						if (GetModeSub3rd() == S3_MNS_DELETE)
						{
							// A room is deleted only when the click hits its stored X and Y
							// exactly. Deletion is refused if the cost after removal would still
							// exceed the floor maximum, or if it is the only room on a floor below
							// the last one.
							for (int i = 0; i < GetRoomCount(); i++)
							{
								if (mouseX == GetRoom(i).X && mouseY == GetRoom(i).Y)
								{
									// コストチェック
									if (GetFloorCost() - GetRoom(i).Cost > GetFloorCostMax()
												|| (GetRoomCount() == 1 && GetFloorNumber() < GetFloorCount()))
									{
										SetErrorMessage("削除できません");
										break;
									}
									
									// 部屋情報削除
									RemoveRoom(i);

									break;
								}
							}
						}
						else if (GetFloorPart(mouseX, mouseY) == MainConst.B_CORRIDOR)
						{
							// 中央の座標計算
							Int32 centerWidth = 0;
							Int32 centerDepth = 0;
							Int32 startX = 0;
							Int32 startY = 0;
							ended = true;

							// The footprint is laid out around the clicked cell: centerWidth cells
							// to the right and startX to the left. Width 3 gives 1 and 1, so cells
							// x-1 to x+1; width 4 gives 2 and 1, so x-1 to x+2; width 1 covers
							// only the clicked cell.
							switch (GetModeSub3rd())
							{
								// ボスの場合
								case S3_MNS_BOSS:
									centerWidth = GetSelectingRoomBoss().Width / 2;
									centerDepth = GetSelectingRoomBoss().Depth / 2;
									startX = centerWidth - (GetSelectingRoomBoss().Width % 2 != 0 ? 0 : 1);
									startY = centerDepth - (GetSelectingRoomBoss().Depth % 2 != 0 ? 0 : 1);
									break;
								// 召喚の場合
								case S3_MNS_SET:
									centerWidth = GetSelectingRoomNest().Width / 2;
									centerDepth = GetSelectingRoomNest().Depth / 2;
									startX = centerWidth - (GetSelectingRoomNest().Width % 2 != 0 ? 0 : 1);
									startY = centerDepth - (GetSelectingRoomNest().Depth % 2 != 0 ? 0 : 1);
									break;
								// 罠
								case S3_MNS_TRAP:
									centerWidth = GetSelectingRoomTrap().Width / 2;
									centerDepth = GetSelectingRoomTrap().Depth / 2;
									startX = centerWidth - (GetSelectingRoomTrap().Width % 2 != 0 ? 0 : 1);
									startY = centerDepth - (GetSelectingRoomTrap().Depth % 2 != 0 ? 0 : 1);
									break;
								// 宝箱
								case S3_MNS_TREASURE:
									centerWidth = GetSelectingRoomTreasure().Width / 2;
									centerDepth = GetSelectingRoomTreasure().Depth / 2;
									startX = centerWidth - (GetSelectingRoomTreasure().Width % 2 != 0 ? 0 : 1);
									startY = centerDepth - (GetSelectingRoomTreasure().Depth % 2 != 0 ? 0 : 1);
									break;
							}

							// 配置出来るかチェック
							for (Int32 i = mouseX - startX; i <= mouseX + centerWidth; i++)
							{
								for (Int32 j = mouseY - startY; j <= mouseY + centerDepth; j++)
								{
									// Every footprint cell must lie inside the grid, be a corridor
									// and hold no room; the first failure shows a message and
									// stops the scan.
									if (i < 0 || j < 0 || i >= GetFloorMaxX() || j >= GetFloorMaxY() || GetFloorPart(i, j) != MainConst.B_CORRIDOR
											|| IsExistRoom(i, j))
									{
										SetErrorMessage("配置出来ません。");
										ended = false;
										break;
									}
								}
								// The inner break only leaves the column loop, so this second
								// check stops the outer loop.
								if (!ended)
								{
									break;
								}
							}
							
							// Mana and cost are checked again here, because they may have changed
							// since the item was picked from the list.
							if (ended)
							{
								// 選択した種類、部屋情報の種類によってタップ処理を分ける
								switch (GetModeSub3rd())
								{
									// ボスの場合
									case S3_MNS_BOSS:
										// Boss rooms pay the mana from GetRoomBossMana, and the
										// room is anchored at the clicked cell.
										Int32 bCost = GetRoomBossMana();
										if (GetGameEntity().Mana - bCost >= 0 && GetFloorCost() + GetFloorCostMax() <= GetFloorCostMax())
										{
											// マナ減らす
											GetGameEntity().Mana -= bCost;
											// 部屋追加
											AddRoomBoss(bIndex, (byte)mouseX, (byte)mouseY);
											
											ClearModeSub4th();
										}
										else
										{
											SetErrorMessage("配置出来ません。");
										}
										break;
									// 召喚の場合
									case S3_MNS_SET:
										// Nests also need at least 40% of the floor to be
										// non-wall; a 10 by 10 floor needs 40 or more non-wall
										// cells.
										if (GetGameEntity().Mana - GetSelectingRoomNest().Mana >= 0 && GetFloorCost() + GetSelectingRoomNest().Cost <= GetFloorCostMax())
										{
											// フロア面積チェック
											Int32 freeFloorCount = 0;
											// Counts every cell that is not a wall over the whole
											// floor, not just the footprint.
											for (int i = 0; i < GetFloorMaxX(); i++)
											{
												for (int j = 0; j < GetFloorMaxY(); j++)
												{
													if (GetFloorPart(i, j) != MainConst.B_WALL)
													{
														freeFloorCount++;
													}
												}
											}
											if (GetFloorMaxX() * GetFloorMaxY() * 0.4 <= freeFloorCount)
											{
												// マナ減らす
												GetGameEntity().Mana -= GetSelectingRoomNest().Mana;
												// 部屋追加
												AddRoomNest(bIndex, (byte)mouseX, (byte)mouseY);

												ClearModeSub4th();
											}
											else
											{
												SetErrorMessage("フロア面積が足りていません。");
											}
										}
										else
										{
											SetErrorMessage("配置出来ません。");
										}
										break;
									// 罠の場合
									case S3_MNS_TRAP:
										// Trap mana is multiplied by the floor number: a trap of
										// mana 10 costs 30 on floor 3. The floor cost added stays
										// unscaled.
										if (GetGameEntity().Mana - GetSelectingRoomTrap().Mana * GetFloorNumber() >= 0 && GetFloorCost() + GetSelectingRoomTrap().Cost <= GetFloorCostMax())
										{
											// 階下り罠の場合階段チェック
											bool isError = false;
											// A pit trap is refused on the last floor, on a cell
											// holding a down stair, and on floor 19 when the cell
											// is not a corridor. Otherwise the cell is written as
											// a corridor before the trap is added.
											if (GetSelectingRoomTrap().TrapKind == MainConst.TRAP_PIT)
											{
												if (GetFloorNumber() == GetFloorCount()
														|| (GetFloorNumber() == 19 && GetFloorPart(GetFloorNumber(), mouseX, mouseY) != MainConst.B_CORRIDOR)
														|| GetFloorPart(GetFloorNumber(), mouseX, mouseY) == MainConst.B_STAIR_DOWN)
												{
													SetErrorMessage("配置出来ません。");
													isError = true;
												}
												else
												{
													SetFloorPart(GetFloorNumber(), mouseX, mouseY, MainConst.B_CORRIDOR);
												}
											}
											// break inside this if leaves the outer switch, so no
											// mana is taken and the mode is not cleared.
											if (isError)
											{
												break;
											}
											
											// マナ減らす
											GetGameEntity().Mana -= GetSelectingRoomTrap().Mana * GetFloorNumber();
											// 部屋追加
											AddRoomTrap(bIndex, (byte)mouseX, (byte)mouseY);

											ClearModeSub4th();
										}
										else
										{
											SetErrorMessage("配置出来ません。");
										}
										break;
									// 宝箱の場合
									case S3_MNS_TREASURE:
										// Only mana is tested at this stage; the cost limit was
										// tested when the treasure was picked from the list.
										if (GetGameEntity().Mana - GetSelectingRoomTreasure().Mana >= 0)
										{
											// マナ減らす
											GetGameEntity().Mana -= GetSelectingRoomTreasure().Mana;
											// 部屋追加
											AddRoomTreasure(bIndex, (byte)mouseX, (byte)mouseY);

											ClearModeSub4th();
										}
										else
										{
											SetErrorMessage("配置出来ません。");
										}
										break;
								}
							}
							// Any click that reached a corridor counts as handled, even a failed
							// one, so it redraws instead of scrolling the map.
							ended = true;
						}
					}
					// Unhandled clicks (delete mode, off-grid or non-corridor cells) are passed to
					// map dragging.
					if (!ended)
					{
						UpdateFloorMove();
					}
					else
					{
						UpdatePolygon();
					}
				}
				// マウス移動
				else
				{
					// ダンジョンの移動
					ResetFloorMove();
					// On frames without a click, map dragging is reset and the hovered grid
					// coordinate is recomputed.
					ChangeCoordinate();
				}
			}
		}

		/// <summary>
		/// マウスの範囲が取消しボタンを選択しているかどうかを取得します。
		/// </summary>
		/// <returns>取消しボタンを選択している場合true、そうでない場合はfalse</returns>
		private Boolean IsClickReturnButton()
		{
			// Returns false for every input.
			return false;
		}

		/// <summary>
		/// 表示するリストを「ボス一覧」にして、状態を更新します。
		/// </summary>
		/// <returns>リスト内のインデックス移動した場合はtrue、そうでない場合はfalse</returns>
		private Boolean UpdateBossList()
		{
			// Same paging as UpdateMonsterList, applied to the boss-room count with its own page
			// size.
			return ControlPage(GetGameEntity().GetRoomBossCount(), DISP_COUNT_BOSS);
		}

		/// <summary>
		/// 表示するリストを「召喚一覧」にして、状態を更新します。
		/// </summary>
		/// <returns>リスト内のインデックス移動した場合はtrue、そうでない場合はfalse</returns>
		private Boolean UpdateMonsterList()
		{
			// Pages over the nest kinds held by the game entity, DISP_COUNT_MONSTER rows per page.
			return ControlPage(GetGameEntity().GetRoomNestCount(), DISP_COUNT_MONSTER);
		}

		/// <summary>
		/// ページング処理を行います。
		/// </summary>
		/// <param name="max">全要素数</param>
		/// <param name="size">表示要素数</param>
		/// <returns>リスト内のインデックスが移動した場合はtrue、そうでない場合はfalse</returns>
		private Boolean ControlPage(Int32 max, Int32 size)
		{
			// -1 means no paging button is under the pointer; GetLastPage turns the element count
			// into the highest page index.
			Int32 bId = GetButtonId(blLpg);
			Int32 lastPage = GetLastPage(max, size);

			// Next and previous clamp at the ends: with lastPage 2 and bPage 2, next leaves bPage
			// at 2.
			if (bId != -1)
			{
				switch (bId)
				{
					// ラスト
					case P_END:
						bPage = lastPage;
						break;
					// ネクスト
					case P_NEXT:
						if (bPage < lastPage)
						{
							bPage++;
						}
						break;
					// バック
					case P_PREV:
						if (bPage > 0)
						{
							bPage--;
						}
						break;
					// ファースト
					case P_START:
						bPage = 0;
						break;
					// リターン
					case 0:
						// The return button (0) reports false, so callers can tell it apart from a
						// page move by reading the button id again.
						return false;
				}
				// Any other hit id, including ones that matched no case, counts as a move.
				return true;
			}
			return false;
		}

		/// <summary>
		/// 解説情報画面での処理を行います。
		/// </summary>
		private void UpdateInfo()
		{
			// 初期化
			if (blInf == null)
			{
				// The info menu is built once while blInf is null.
				blInf = new ButtonList(90, 35);
				blInf.SetButton(S3_INF_FLOOR, "フロア", 5, 85);
				blInf.SetButton(S3_INF_VENTURER, "冒険者", 5, 125);
				blInf.SetButton(0, "戻る", 5, 165);
				UpdatePolygon();
			}

			// 選択処理
			if (IsDefaultModeSub3rd())
			{
				UpdateSelect3rd(blInf);
				// infoFloor is zero-based, so choosing floor info starts on the floor currently
				// shown (floor 5 becomes index 4).
				if (GetModeSub3rd() == S3_INF_FLOOR)
				{
					// 選択したらフロア数を現在のフロアに
					infoFloor = (byte)(GetFloor().GetFloorNumber() - 1);
					return;
				}
				else if (GetModeSub3rd() == S3_INF_VENTURER)
				{
					// The adventurer list always opens on its first page.
					bPage = 0;
					return;
				}
			}
			else if (IsDefaultModeSub4th())
			{
				if (IsClickRB())
				{
					// Leaving resets the browsed floor to index 0 so the next visit does not keep
					// a stale value.
					infoFloor = 0;
					ClearModeSub3rd();
					UpdatePolygon();
					return;
				}
				else if (IsClickLB())
				{
					// 目次
					if (UpdateMainCommand())
					{
						// A top command bar click leaves info mode and resets the browsed floor.
						UpdatePolygon();
						infoFloor = 0;
						ClearModeSub3rd();
						return;
					}

					switch (GetModeSub3rd())
					{
						case S3_INF_FLOOR:
							// infoFloor moves within 0 to GetFloorCount() minus 1; each step
							// clamps at those ends.
							switch (GetButtonId(blFlrInf))
							{
								// 一個減らす
								case C_DOWN_1:
									PlaySEClick();
									
									// infoFloor is a byte, so stopping at 0 keeps it from wrapping
									// to 255.
									if (infoFloor <= 0)
									{
										break;
									}
									infoFloor--;
									UpdatePolygon();
									break;
								// 5個減らす
								case C_DOWN_5:
									PlaySEClick();
									
									// Five down clamps at zero: 7 becomes 2, 3 becomes 0.
									infoFloor = (byte)(infoFloor < 5 ? 0 : infoFloor - 5);
									UpdatePolygon();
									break;
								// 1Fに
								case C_DOWN_MAX:
									PlaySEClick();
									
									infoFloor = 0;
									UpdatePolygon();
									break;
								// 一個増やす
								case C_UP_1:
									PlaySEClick();
									
									// Stops at the top index, GetFloorCount() minus 1.
									if (infoFloor >= GetFloorCount() - 1)
									{
										break;
									}
									infoFloor++;
									UpdatePolygon();
									break;
								// 5個増やす
								case C_UP_5:
									PlaySEClick();
									// Five up clamps at the top: with 10 floors, index 7 becomes
									// 9.
									infoFloor = (byte)(infoFloor + 5 > GetFloorCount() - 1 ? GetFloorCount() - 1: infoFloor + 5);
									UpdatePolygon();
									break;
								// 最上階へ
								case C_UP_MAX:
									PlaySEClick();
									infoFloor = (byte)(GetFloorCount() - 1);
									UpdatePolygon();
									break;
								// 戻る
								case 0:
									PlaySEClick();
									
									ClearModeSub3rd();
									UpdatePolygon();
									break;
							}
							break;
						// 冒険者
						case S3_INF_VENTURER:
							// A side button click resets paging, and button 0 (back) leaves the
							// info menu.
							if (ClickButton3rd(blInf))
							{
								bPage = 0;

								// 戻る
								if (GetButtonId(blInf) == 0)
								{
									UpdatePolygon();
									ClearModeSub2nd();
								}
							}
							else
							{
								// ページング処理
								if (ControlPage(GetGameEntity().GetVenturerCount(), DISP_COUNT_VENTURER)
										|| GetButtonId(blLpg) != 0)
								{
									// A page move, or a click that was not the return button,
									// keeps the list open; -1 also differs from 0, so only the
									// return button falls through.
									break;
								}

								// 戻る
								UpdatePolygon();
								ClearModeSub3rd();
							}
							break;
					}
				}
				else
				{
					ChangeSelectBLCmd();
					// Hover highlights go to the floor stepper or to the paging bar and info menu,
					// depending on the open entry.
					if (GetModeSub3rd() == S3_INF_FLOOR)
					{
						ChangeSelectBLFlrInf();
					}
					else
					{
						ChangeSelectBLLpg();
						ChangeSelectBLInf();
					}
				}
				return;
			}
		}

		/// <summary>
		/// オプション状態での更新を行います。
		/// </summary>
		private void UpdateOption()
		{
			// 初期化
			if (blOpt == null)
			{
				// The options menu is built once while blOpt is null.
				blOpt = new ButtonList(90, 35);
				blOpt.SetButton(S3_OPT_SAVE, "セーブ", 5, 85);
				blOpt.SetButton(S3_OPT_LOAD, "ロード", 5, 125);
				blOpt.SetButton(S3_OPT_TITLE, "タイトルへ", 5, 165);
				blOpt.SetButton(S3_OPT_ALL, "環境設定", 5, 205);
				blOpt.SetButton(0, "戻る", 5, 245);
				UpdatePolygon();
			}

			// 選択処理
			if (IsDefaultModeSub3rd())
			{
				// Select3rdOption reacts to the entry just chosen: it loads the save list or asks
				// to confirm returning to title.
				UpdateSelect3rd(blOpt);
				Select3rdOption();
				return;
			}
			else if (IsDefaultModeSub4th())
			{
				if (IsClickRB())
				{
					// Cancel drops the picked slot and the save data held by the game entity;
					// Select3rdOption loads it again through GetSaveList.
					ClearModeSub3rd();
					sIndex = -1;
					GetGameEntity().RemoveSaveData();
					UpdatePolygon();
					return;
				}
				else if (IsClickLB())
				{
					// 目次
					if (UpdateMainCommand())
					{
						return;
					}

					// 処理
					if (ClickButton3rd(blOpt))
					{
						// Switching to another options entry reruns the entry setup.
						Select3rdOption();
						return;
					}
					else if (GetButtonId(blOpt) == 0)
					{
						// 戻る
						ClearModeSub2nd();
						// Back leaves the options screen entirely, clearing both levels and the
						// slot data.
						ClearModeSub3rd();
						sIndex = -1;
						GetGameEntity().RemoveSaveData();
						UpdatePolygon();
						return;
					}

					// The settings panel is a grid of 10 columns, each 20 pixels wide from x 280,
					// and three rows: game speed, music volume and sound-effect volume.
					if (GetModeSub3rd() == S3_OPT_ALL)
					{
						for (int i = 0; i < 10; i++)
						{
							// Both bounds are strict, so a pointer exactly on a column edge (x
							// 300, 320, and so on) matches no column.
							if (GetMouseX() > 280 + i * 20 && GetMouseX() < 280 + (i + 1) * 20)
							{
								if (GetMouseY() > 124 && GetMouseY() < 146)
								{
									// Speed is stored as 1 to 10, one more than the column, then
									// saved to the config.
									GetGameEntity().GameSpeed = (byte)(i + 1);
									SaveConfig();
									UpdatePolygon();
								}
								else if (GetMouseY() > 164 && GetMouseY() < 186)
								{
									// Volumes are stored as the column 0 to 9 and applied as
									// column / 10, so x 325 (column 2) gives 0.2.
									GetGameEntity().MusicVolume = (byte)i;
									SetVolumeBGM(i / 10f);
									SaveConfig();
									UpdatePolygon();
								}
								else if (GetMouseY() > 204 && GetMouseY() < 226)
								{
									GetGameEntity().SeVolume = (byte)i;
									SetVolumeSE(i / 10f);
									SaveConfig();
									UpdatePolygon();
								}
							}
						}
						return;
					}

					// セーブデータのクリック処理
					Int32 sNumber = GetSaveDataNumber();
					// -1 means no save slot is under the pointer.
					if (sNumber == -1)
					{
						return;
					}
					// sIndex is zero-based; messages show it plus one.
					sIndex = sNumber;

					// セーブデータがあるかどうか
					Boolean isExist = IsExistSaveNumber(sIndex);

					// Save asks for confirmation even on an empty slot, with different wording
					// when it overwrites; load refuses empty slots outright.
					switch (GetModeSub3rd())
					{
						// セーブ
						case S3_OPT_SAVE:
							if (isExist)
							{
								// confirmMsg collects two lines for the confirm dialog; the
								// fifth-level handler replaces it with a new list once it is
								// answered.
								confirmMsg.Add((sIndex + 1) + "番のデータに上書きします。");
								confirmMsg.Add("よろしいですか？");
							}
							else
							{
								confirmMsg.Add((sIndex + 1) + "番にセーブします。");
								confirmMsg.Add("よろしいですか？");
							}
							SelectModeSub4th();
							UpdatePolygon();
							break;
						// ロード
						case S3_OPT_LOAD:
							if (isExist)
							{
								// Only an existing slot moves on to the load confirmation.
								confirmMsg.Add((sIndex + 1) + "番のデータを読込みます。");
								confirmMsg.Add("よろしいですか？");
								SelectModeSub4th();
								UpdatePolygon();
							}
							else
							{
								// The slot is dropped so a later click starts fresh.
								SetErrorMessage("セーブデータがありません");
								sIndex = -1;
							}
							break;
					}
				}
				else 
				{
					ChangeSelectBLCmd();
					ChangeSelectBLOpt();
					ChangeSelectSaveNumber();
				}
				return;
			}
			else if (IsDefaultModeSub5th())
			{
				// キャンセル
				if (IsClickRB() || (IsClickLB() && GetButtonId(blCfm) == 2))
				{
					// The dialog text is discarded so the next confirmation starts from an empty
					// list.
					confirmMsg = new ArrayList();
					// Title is confirmed straight from the entry choice, so cancelling clears the
					// third level too; save and load keep their slot list open.
					if (GetModeSub3rd() == S3_OPT_TITLE)
					{
						ClearModeSub3rd();
					}
					ClearModeSub4th();
					sIndex = -1;
					UpdatePolygon();
					return;
				}
				// 確認
				else if (IsClickLB() && GetButtonId(blCfm) == 1)
				{
					// Confirm button 1 runs the chosen action; button 2 cancels above.
					confirmMsg = new ArrayList();
					switch (GetModeSub3rd())
					{
						// タイトルへ
						case S3_OPT_TITLE:
							InitCtrlTitle();
							ModeTitle();
							break;
						// セーブ
						case S3_OPT_SAVE:
							// Writes the chosen slot, then fetches the slot list again so it
							// matches what was just written.
							Save(sIndex);
							
							SetErrorMessage("セーブが完了しました");
							GetGameEntity().RemoveSaveData();
							GetSaveList();
							ClearModeSub4th();
							sIndex = -1;
							break;
						// ロード
						case S3_OPT_LOAD:
							// Loads the chosen slot and returns to slot selection.
							Load(sIndex);

							SetErrorMessage("ロードが完了しました");
							ClearModeSub4th();
							sIndex = -1;
							break;
					}
				}
				else
				{
					// While the dialog is open and nothing is clicked, only the confirm buttons'
					// highlight is updated.
					ChangeSelectBLCfm();
				}
			}
		}

		/// <summary>
		/// オプション３段目の選択処理を行います。
		/// </summary>
		private void Select3rdOption()
		{
			// Save and load both refill the slot data; title queues its confirmation text and
			// jumps to the confirm stage.
			if (GetModeSub3rd() == S3_OPT_LOAD || GetModeSub3rd() == S3_OPT_SAVE)
			{
				GetGameEntity().RemoveSaveData();
				GetSaveList();
			}
			else if (GetModeSub3rd() == S3_OPT_TITLE)
			{
				confirmMsg.Add("タイトルへ戻ります。");
				confirmMsg.Add("よろしいですか？");
				SelectModeSub4th();
				UpdatePolygon();
			}
		}

		/// <summary>
		/// ゲームオーバー状態での更新を行います。
		/// </summary>
		private void UpdateGameOver(GameTime gameTime)
		{
			// timeCount counts calls; clicks are ignored until it reaches 255, after which either
			// mouse button returns to title.
			timeCount++;
			if (timeCount < 255)
			{
				return;
			}

			// キー入力
			if (IsClickLB() || IsClickRB())
			{
				InitCtrlTitle();
				ModeTitle();
			}
		}

		/// <summary>
		/// イベント状態での更新を行います。
		/// </summary>
		private void UpdateEvent(GameTime gameTime)
		{
			// eCount counts calls since the current message line began and is compared with the
			// line length to tell whether the line is fully shown.
			eCount++;
			// 待ち時間中だったらreturn
			if (!IsOverWaitTime())
			{
				return;
			}

			// イベント用に必要なボタンを初期化
			if (eId == 2 && blCmd == null)
			{
				// Event 2 needs the command bar before the normal screen has built it, so it is
				// built here when missing.
				blCmd = new ButtonList(90, 35);
				blCmd.SetButton(0, "進行", 5, 40);
				blCmd.SetButton(S2_CMD_BUILD, "建築", 100, 40);
				blCmd.SetButton(S2_CMD_MONSTER, "施設", 195, 40);
				blCmd.SetButton(S2_CMD_INFO, "情報", 290, 40);
				blCmd.SetButton(S2_CMD_OPTION, "設定", 385, 40);
				UpdatePolygon();
			}
			
			// A pending error message blocks all other event input until a click dismisses it.
			if (errMsg != null)
			{
				if (IsClickLB() || IsClickRB())
				{
					PlaySEClick();
					
					SetErrorMessage(null);
				}
			}
			else if (GetGameEntity().IsEventAnother(eId))
			{
				// Events flagged by IsEventAnother take free input from the player instead of text
				// clicks, each waiting for one specific action.
				switch (eId)
				{
					// チュートリアル執事キークリック
					case 4:
					// チュートリアル執事のセリフクリック
					case 6:
					// チュートリアル執事のセリフクリック2
					case 8:
						// Events 4, 6 and 8 take no input in this method.
						break;
					// チュートリアルダンジョンコマンド
					case E_SELECT_BUILD:
						// The tutorial accepts only the build command, then only the corridor
						// entry; any other choice shows a hint and stays put.
						if (IsDefaultModeSub2nd())
						{
							if (IsClickLB())
							{
								// 「建築」を選択したら次へ
								if (GetButtonId(blCmd) != -1)
								{
									// 建築クリック
									if (GetButtonId(blCmd) == S2_CMD_BUILD)
									{
										// 建築コマンドボタンの作成
										PlaySEClick();

										// The build menu is made here so the tutorial can open it
										// without the normal build screen.
										blBld = new ButtonList(75, 35);
										blBld.SetButton(MainConst.B_CORRIDOR, "通路", 5, 85);
										blBld.SetButton(MainConst.B_WALL, "壁", 5, 125);
										blBld.SetButton(MainConst.B_DOOR, "扉", 5, 165);
										blBld.SetButton(MainConst.B_STAIR_DOWN, "下り階段", 5, 205);
										blBld.SetButton(MainConst.B_STAIR_UP, "上り階段", 5, 245);
										blBld.SetButton(0, "戻る", 5, 285);
										SetModeSub2nd(S2_CMD_BUILD);
										UpdatePolygon();
									}
									// 建築以外
									else
									{
										SetErrorMessage("「建築」を選択してください。");
									}
								}
							}
							else
							{
								ChangeSelectBLCmd();
							}
						}
						else if (IsDefaultModeSub3rd())
						{
							if (IsClickLB())
							{
								if (GetButtonId(blBld) != -1)
								{
									PlaySEClick();
									// Choosing the corridor sets the third-level mode and moves
									// the tutorial on.
									if (GetButtonId(blBld) == MainConst.B_CORRIDOR)
									{
										SetModeSub3rd(MainConst.B_CORRIDOR);
										UpdatePolygon();
										InitEventData(eId + 1);
									}
									else
									{
										SetErrorMessage("「通路」を選択してください。");
									}
								}
							}
							else
							{
								ChangeSelectBLBld();
							}
						}
						break;
					// チュートリアル通路作成
					case E_SELECT_WALL:
						if (IsClickLB())
						{
							// 配置情報取得
							Int32 mouseX = GetMouseOverMeasureX();
							Int32 mouseY = GetMouseOverMeasureY();

							// Only a wall cell on the grid is accepted; digging it costs 1 mana
							// and turns it into a corridor.
							if (mouseX != -1 && mouseY != -1 && GetFloorPart(mouseX, mouseY) == MainConst.B_WALL)
							{
								// ダンジョンの作成
								GetGameEntity().Mana -= 1;
								SetFloorPart(mouseX, mouseY, MainConst.B_CORRIDOR);
								ClearModeSub2nd();
								ClearModeSub3rd();
								blBld = null;
								UpdatePolygon();
								InitEventData(eId + 1);
							}
						}
						break;
					// チュートリアル召喚コマンド
					case E_SELECT_MONSTER:
						// Same pattern as the build step: only the facility command, then only the
						// summon entry, then only list index 0.
						if (IsDefaultModeSub2nd())
						{
							if (IsClickLB())
							{
								// 「施設」を選択したら次へ
								if (GetButtonId(blCmd) == S2_CMD_MONSTER)
								{
									// 施設コマンドボタンの作成
									PlaySEClick();

									// Built without the boss button, matching the normal layout
									// for floors not divisible by 4.
									blMns = new ButtonList(90, 35);
									blMns.SetButton(S3_MNS_SET, "召喚", 5, 85);
									blMns.SetButton(S3_MNS_TRAP, "罠", 5, 125);
									blMns.SetButton(S3_MNS_TREASURE, "宝箱", 5, 165);
									blMns.SetButton(S3_MNS_DELETE, "削除", 5, 205);
									blMns.SetButton(0, "戻る", 5, 245);
									SetModeSub2nd(S2_CMD_MONSTER);
									UpdatePolygon();
								}
								// 施設以外
								else
								{
									SetErrorMessage("「施設」を選択してください。");
								}
							}
							else
							{
								ChangeSelectBLCmd();
							}
						}
						else if (IsDefaultModeSub3rd())
						{
							if (IsClickLB())
							{
								// 召喚ボタンを選択したら次へ
								if (GetButtonId(blMns) != -1)
								{
									if (GetButtonId(blMns) == S3_MNS_SET)
									{
										SetModeSub3rd(S3_MNS_SET);
										UpdatePolygon();
									}
									else
									{
										SetErrorMessage("「召喚」を選択してください。");
									}
								}
							}
							else
							{
								ChangeSelectBLMns();
							}
						}
						else if (IsDefaultModeSub4th())
						{
							if (IsClickLB())
							{
								// 部屋情報取得
								bIndex = GetMonsterIndex();
								// Only the first nest kind (index 0) moves the tutorial on.
								if (bIndex == 0)
								{
									PlaySEClick();
									SelectModeSub4th();
									
									InitEventData(eId + 1);
									UpdatePolygon();
								}
								else
								{
									SetErrorMessage("「吸血蝶の巣」を選択してください。");
								}
							}
							else
							{
								ChangeSelectIndex();
							}
						}
						break;
					// チュートリアル部屋作成
					case E_SET_MONSTER:
						if (IsClickLB())
						{
							// 配置情報取得
							Int32 mouseX = GetMouseOverMeasureX();
							Int32 mouseY = GetMouseOverMeasureY();

							// The nest is placed on any corridor cell at a fixed 100 mana, without
							// the footprint or cost checks used in normal placement.
							if (mouseX != -1 && mouseY != -1 && GetFloorPart(mouseX, mouseY) == MainConst.B_CORRIDOR)
							{
								GetGameEntity().Mana -= 100;
								AddRoomNest(0, (byte)mouseX, (byte)mouseY);
								ClearModeSub2nd();
								ClearModeSub3rd();
								ClearModeSub4th();
								blMns = null;
								UpdatePolygon();
								InitEventData(eId + 1);
							}
						}
						else
						{
							ChangeCoordinate();
						}
						break;
					// チュートリアルバトル開始前
					case E_PAST_TIME:
						if (IsDefaultModeSub2nd())
						{
							// 進行を選択したら次へ
							if (IsClickLB())
							{
								// Only the proceed button (id 0) starts the time-passing step.
								if (GetButtonId(blCmd) == 0)
								{
									SetModeSub2nd(9);
									UpdatePolygon();
									blCmd = null;
								}
								else
								{
									SetErrorMessage("「進行」を選択してください。");
								}
							}
							else
							{
								ChangeSelectBLCmd();
							}
						}
						else
						{
							// Each call advances game time and the first room's timer by 1, and
							// spawns at most once per call.
							GetGameEntity().PastGameTime();
							GetRoom(0, 0).PastTime(1);
							// A spawn needs the room timer to have elapsed and fewer monsters than
							// the nest allows on floor 1.
							if (GetRoom(0, 0).IsPastTime() && GetMonsterCount(0, 0) < GetRoomNest(0, 0).GetMaxCount(1))
							{
								GetRoomNest(0, 0).UpTime();
								// Adds 1 to 5 monsters, from the random number modulo 5 plus 1.
								GetRoomNest(0, 0).IncreaseMonster(0, (Byte)(GetRandomNumber() % 5 + 1));
								// Upkeep is room cost × monster level × 8: cost 2 and level 3 take
								// 48 mana.
								GetGameEntity().Mana -= GetRoom(0, 0).Cost * GetRoomNest(0, 0).GetMonsterData().Lv * 8;
								UpdatePolygon();
							}
							// The tutorial moves on as soon as the nest holds any monster.
							if (GetRoomNest(0).GetMonsterCount() > 0)
							{
								InitEventData(eId + 1);
								blCmd = null;
								UpdatePolygon();
							}
						}
						break;
					// チュートリアルバトル開始前
					case E_LAST_FLOOR_2:
						// The map view is pinned to a fixed offset on every call while this event
						// shows.
						mapStartX = 619;
						mapStartY = -99;
						if (IsClickLB())
						{
							InitEventData(eId + 1);
							UpdatePolygon();
						}
						break;
				}
			}
			else if (IsClickLB())
			{
				// 文字数分クリックされた場合
				if (GetGameEntity().GetEventMessage(eId, eLine).Length <= eCount)
				{
					// 行が最終
					if (GetGameEntity().GetEventMessageLine(eId) - 1 == eLine)
					{
						// 選択イベント場合
						if (GetGameEntity().IsEventSelect(eId))
						{
							// Yes (button 1) goes to the next event, no (button 2) skips one and
							// goes two ahead.
							switch (GetButtonId(blEvn))
							{
								// はい
								case 1:
									PlaySEClick();
									InitEventData(eId + 1);
									UpdatePolygon();
									break;
								// いいえ
								case 2:
									PlaySEClick();
									InitEventData(eId + 2);
									UpdatePolygon();
									break;
							}
						}
						// チュートリアル系のイベントだったら
						else if (GetGameEntity().IsExecNextEvent(eId))
						{
							// 次のイベントへ
							InitEventData(eId + 1);
							UpdatePolygon();
						}
						// チュートリアル以外のイベントだったら
						else
						{
							// 一回目の確認とデータクリア
							if (eId == 1)
							{
								// On event 1, IsEventExec is called for events 2 to 14.
								for (int i = 2; i < 15; i++)
								{
									GetGameEntity().IsEventExec(i);
								}
							}
							// 二回目の確認とデータクリア
							else if (eId == 14)
							{
								for (int i = 0; i < GetFloorMaxX(); i++)
								{
									for (int j = 0; j < GetFloorMaxY(); j++)
									{
										// Event 14 turns every cell outside the 3 by 3 top-left
										// corner into wall, then removes room 0, resets time to 0
										// and mana to 10000, and clears the sub-modes.
										if (i > 2 || j > 2)
										{
											SetFloorPart(i, j, MainConst.B_WALL);
										}
									}
								}
								RemoveRoom(0);
								GetGameEntity().GameTime = 0;
								GetGameEntity().Mana = 10000;
								ClearModeSub2nd();
								ClearModeSub3rd();
								ClearModeSub4th();
							}

							// ゲームに戻る
							InitEventData(-1);
							// InitEventData(-1) leaves event mode; the screen then goes back to
							// the command level.
							SetModeSub1st(S1_COMMAND);
							UpdatePolygon();
						}
					}
					// 行が最終じゃない場合
					else
					{
						// The next line starts again from zero shown characters.
						eCount = 0;
						eLine++;
					}
				}
			}
			// 選択イベント場合
			else if (GetGameEntity().IsEventSelect(eId))
			{
				// 行が最終
				if (GetGameEntity().GetEventMessage(eId, eLine).Length <= eCount)
				{
					// For a choice event with its last line fully shown, frames without a click
					// only refresh the yes/no highlight.
					if (GetGameEntity().GetEventMessageLine(eId) - 1 == eLine)
					{
						// 選択イベント場合
						if (GetGameEntity().IsEventSelect(eId))
						{
							ChangeSelectBLEvn();
						}
					}
				}
			}
		}

		/// <summary>
		/// 次のイベント用のデータを初期化を行います。
		/// </summary>
		/// <param name="eid">イベントID</param>
		private void InitEventData(int eid)
		{
			// The current event is marked executed before eId is overwritten, so this must stay
			// the first step.
			GetGameEntity().EventExec(eId);

			eId = eid;
			eCount = 0;
			eLine = 0;
		}

		/// <summary>
		/// Each ChangeSelect helper pairs a button list with its bf field; base.ChangeSelectButton
		/// returns the new highlight value, which is stored back for the next call.
		/// </summary>
		private void ChangeSelectBLCmd()
		{
			bfCmd = base.ChangeSelectButton(blCmd, bfCmd);
		}

		private void ChangeSelectBLBld()
		{
			bfBld = base.ChangeSelectButton(blBld, bfBld);
		}

		private void ChangeSelectBLMns()
		{
			bfMns = base.ChangeSelectButton(blMns, bfMns);
		}

		private void ChangeSelectBLOpt()
		{
			bfOpt = base.ChangeSelectButton(blOpt, bfOpt);
		}

		private void ChangeSelectBLInf()
		{
			bfInf = base.ChangeSelectButton(blInf, bfInf);
		}

		private void ChangeSelectBLFlrInf()
		{
			bfFlrInf = base.ChangeSelectButton(blFlrInf, bfFlrInf);
		}
	}
}
