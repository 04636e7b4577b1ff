/*
 * Draws the information, option, game-over and message overlays, and wraps the game entity's Floor
 * object in many one-line helpers. The floor-info screen walks one floor's rooms once to tally
 * them by kind, then shows those tallies beside the trap and treasure catalogs held by the game
 * entity. Hit-test helpers turn the mouse position into an isometric map cell, a list row or a
 * save slot, and return -1 when nothing is hit. Most Floor helpers come in pairs: one takes a
 * floor index f, and the other leaves the choice of floor to Floor.
 */
using System;
using GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameCommon.Entity;
using MakeDungeon.Character;
using MakeDungeon.Const;
using MakeDungeon.Entity.Room;
using MakeDungeon.Entity;

namespace MakeDungeon.Controller {
    public partial class ControlMain : ControlBase {

		/// <summary>
		/// Draws nothing while blInf is null. Otherwise it branches on the third sub-mode: a
		/// per-floor summary for S3_INF_FLOOR, or a paged venturer table for S3_INF_VENTURER.
		/// </summary>
		private void DrawEffectInformation() {
			if (blInf == null) {
				return;
			}
			//info階層宝箱出力
			if (this.GetModeSub3rd() == S3_INF_FLOOR) {
				// infoFloor is zero-based for every lookup, so 1 is added only for display;
				// infoFloor 0 shows as floor 1.
				this.DrawString("地下" + (infoFloor + 1) + "階", 118, 91);
				this.DrawString("COST", 670, 96);
				this.DrawStringRight(GetFloorCost(infoFloor) + "/" + GetFloorCostMax(infoFloor), 790, 96);
				//部屋情報とトラップと宝箱とキャラクター
				int mCnt = 0;
				// Tallies filled by the room pass below. tr1 to tr6 follow the order TRAP_POIZON,
				// TRAP_PLYZE, TRAP_STONE, TRAP_SLEEP, TRAP_PIT, TRAP_DAMAGE, and the rare counters
				// follow the RoomTreasure rank constants.
				int rare4Cnt = 0;
				int rare1Cnt = 0;
				int rare2Cnt = 0;
				int rare3Cnt = 0;
				int tr1 = 0;
				int tr2 = 0;
				int tr3 = 0;
				int tr4 = 0;
				int tr5 = 0;
				int tr6 = 0;
				this.DrawString("徘徊モンスター", 118, 120);
				// A single pass over the floor's rooms. Nests are drawn at once in a row 150 px
				// apart; the third nest (mCnt 2) lands at x = 142 + 300 = 442. The boss is drawn
				// at a fixed position. Trap and treasure rooms are only counted here and drawn in
				// the loops below.
				for (int i = 0; i < GetRoomCount(infoFloor); ++i) {
					if (GetRoom(infoFloor, i).IsNest()) {
						RoomNest rn = GetRoomNest(infoFloor, i);
						int x = 142 + 150 * mCnt;
						int y = 141;
						DrawCharacterForList("monster", rn.GetMonsterData().ImageName, x, y);
						DrawStringMiddle(rn.GetMonsterData().Name, x + 30, y + 55);
						// Nest capacity is asked with the one-based floor number infoFloor + 1,
						// while room lookups use the zero-based index.
						DrawStringMiddle(rn.GetMonsterCount() + "/" + rn.GetMaxCount(infoFloor + 1), x + 30, y + 70);
						mCnt++;
					} else if (GetRoom(infoFloor, i).IsBoss()) {
						RoomBoss rb = GetRoomBoss(infoFloor, i);
						this.DrawString("ボス", 617, 350);
						DrawBossForInfo("boss", rb.GetBossData().ImageName, 611, 370);
						DrawStringMiddle(rb.GetBossData().Name, 701 ,555);
					} else if (GetRoom(infoFloor, i).IsTrap()) {
						byte kind = GetRoomTrap(infoFloor, i).TrapKind;
						if (kind == MainConst.TRAP_POIZON) {
							tr1++;
						} else if (kind == MainConst.TRAP_PLYZE) {
							tr2++;
						} else if (kind == MainConst.TRAP_STONE) {
							tr3++;
						} else if (kind == MainConst.TRAP_SLEEP) {
							tr4++;
						} else if (kind == MainConst.TRAP_PIT) {
							tr5++;
						} else if (kind == MainConst.TRAP_DAMAGE) {
							tr6++;
						}
					} else if (GetRoom(infoFloor, i).IsTreasure()) {
						byte rank = GetRoomTreasure(infoFloor, i).Rank;
						if (rank == RoomTreasure.RARE4) {
							rare4Cnt++;
						} else if (rank == RoomTreasure.RARE3) {
							rare3Cnt++;
						} else if (rank == RoomTreasure.RARE2) {
							rare2Cnt++;
						} else if (rank == RoomTreasure.RARE1) {
							rare1Cnt++;
						}
					}
				}
				this.DrawString("設置トラップ", 118, 235);
				// Iterates the game entity's registered trap list rather than the floor's rooms,
				// and pairs each entry with the tally for its kind. The grid holds four per row,
				// so entry i = 5 goes to x = 123 + 1 * 110 = 233, y = 308. A TRAP_DAMAGE entry
				// skips the grid image and is drawn at the fixed point 333,257 inside the switch,
				// but its count text still follows the grid position.
				for (int i = 0; i < GetGameEntity().GetRoomTrapCount(); ++i) {
					RoomTrap rt = GetGameEntity().GetRoomTrap(i);
					if (rt.TrapKind != MainConst.TRAP_DAMAGE) {
						DrawPartForList("part", rt.ImageName, 123 + i % 4 * 110, (i > 3 ? 308 : 263));
					}
					int count = 0;
					switch (rt.TrapKind) {
					case MainConst.TRAP_POIZON:
						count = tr1;
						break;
					case MainConst.TRAP_PLYZE:
						count = tr2;
						break;
					case MainConst.TRAP_DAMAGE:
						DrawPartForList("part", rt.ImageName, 333, 257);
						count = tr6;
						break;
					case MainConst.TRAP_STONE:
						count = tr3;
						break;
					case MainConst.TRAP_SLEEP:
						count = tr4;
						break;
					case MainConst.TRAP_PIT:
						count = tr5;
						break;
					}
					// Two registered traps of the same kind would both show the same tally,
					// because the count depends only on the kind.
					this.DrawString(" × " + count, 170 + i % 4 * 110, (i > 3 ? 318 : 273));
				}
				this.DrawString("設置宝箱", 569, 235);
				for (int i = 0; i < GetGameEntity().GetRoomTreasureCount(); ++i) {
					RoomTreasure rtr = GetGameEntity().GetRoomTreasure(i);
					// Two columns, switching to a second row after index 1; entry i = 2 sits at x
					// 580, y 295. The image name gets "1" appended.
					DrawPartForList("part", rtr.ImageName + "1", (i % 2 == 0 ? 580 : 685), (i > 1 ? 295 : 250));
					int count = 0;
					switch (rtr.Rank) {
					case RoomTreasure.RARE4:
						count = rare4Cnt;
						break;
					case RoomTreasure.RARE3:
						count = rare3Cnt;
						break;
					case RoomTreasure.RARE2:
						count = rare2Cnt;
						break;
					case RoomTreasure.RARE1:
						count = rare1Cnt;
						break;
					}
					this.DrawString(" × " + count, (i % 2 == 0 ? 625 : 730), (i > 1 ? 315 : 270));
				}
				this.DrawString("冒険者", 118, 350);
				// Five venturers per row, 95 px across and 70 px down; entry i = 7 is at x = 125 +
				// 2 * 95 = 315, y = 370 + 70 = 440.
				for (int i = 0; i < GetVenturerCount(infoFloor); ++i) {
					Venturer vt = GetVenturer(infoFloor, i);
					int x = 125 + i % 5 * 95;
					int y = 370 + i / 5 * 70;
					DrawCharacterForList("venturer", vt.ImageName, x, y);
					this.DrawString(vt.Name, x + 3, y + 55);
				}
			}
            else if (this.GetModeSub3rd() == S3_INF_VENTURER) {
                //パラメーター
                this.DrawString("NAME", 210, 86);
                this.DrawString("JOB", 380, 86);
                this.DrawString("STATUS", 530, 86);
                this.DrawString("ARRIVAL", 670, 86);

                // The page indicator appears only when the venturers don't fit on one page. bPage
                // and GetLastPage are both shown plus 1, so both are zero-based page indices.
                if (GetGameEntity().GetVenturerCount() > DISP_COUNT_VENTURER) {
                    int height = 520;
                    //ページ移動
                    this.SetColorWhite();
                    this.DrawStringRight((bPage + 1).ToString(), 400, height);
                    DrawString("/", 405, height);
                    this.DrawStringRight((GetLastPage(GetGameEntity().GetVenturerCount(), DISP_COUNT_VENTURER) + 1).ToString(), 435, height);
                }

                // j starts at the first venturer of page bPage. The loop stops after
                // DISP_COUNT_VENTURER rows or at the end of the list, so the last page can be
                // short.
                for (int i = 0, j = bPage * DISP_COUNT_VENTURER; i < DISP_COUNT_VENTURER && j < GetGameEntity().GetVenturerCount(); ++i, ++j) {

                    int y = 115 + i * 50;

                    Venturer vt = GetGameEntity().GetVenturer(j);

                    this.SetColorWhite();
                    DrawCharacterForList("venturer", vt.ImageName, 123, y - 20);
                    this.DrawString(vt.Name, 210, y);
                    this.DrawString(vt.Job.Name, 380, y);
                    String st = null;
                    // Rest and wait states get fixed text. Any other status shows the venturer's
                    // current floor, one-based.
                    if (vt.Status == MainConst.STS_REST) {
                        st = "休憩中";
                    }
                    else if (vt.Status == MainConst.STS_WAIT) {
                        st = "待機中";
                    }
                    else {
                        st = (vt.Floor + 1) + "階";
                    }
                    this.DrawString(st, 530, y);
                    this.DrawStringMiddle((vt.ArrivalFloor + 1) + "階", 700, y);
                }
            }
        }

		private void DrawEffectOption() {
			if (blOpt == null) {
				return;
			}

			// Only static labels and end-point texts are drawn for the general options; no current
			// values are drawn here.
			if (this.GetModeSub3rd() == S3_OPT_ALL) {
				this.DrawString("ゲーム速度", 155, 130);
				this.DrawString("BGM音量", 155, 170);
				this.DrawString("SE音量", 155, 210);

				this.DrawString("Fast", 490, 130);
				this.DrawString("Max", 490, 170);
				this.DrawString("Max", 490, 210);
			}
			else if (this.GetModeSub3rd() == S3_OPT_LOAD || this.GetModeSub3rd() == S3_OPT_SAVE) {
				// i walks the ten slots while svDataCnt walks the save-data list. A slot shows
				// data only when the next save entry's number equals i, so the entries must be
				// ordered by ascending slot number. With saves in slots 1 and 4, slots 0, 2 and 3
				// show the no-data text.
				for (int i = 0, svDataCnt = 0; i < 10; ++i) {
					this.SetColorWhite();
					this.DrawStringRight((i + 1) + ":", 159, 98 + i * 45);
					if (i == this.GetGameEntity().GetSaveDataNumber(svDataCnt)) {
						this.DrawString(GetGameEntity().GetSaveDataGameTime(svDataCnt) + " / Mana " + GetGameEntity().GetSaveDataMana(svDataCnt)
							+ " / 最下階 " + GetGameEntity().GetSaveDataFloorCount(svDataCnt) + "階", 163, 98 + i * 45);
						svDataCnt++;
					}
					else {
						this.DrawString("セーブデータがありません", 163, 98 + i * 45);
					}
				}
			}
		}

		private void DrawEffectGameOver() {
			// Text brightness follows timeCount and is clamped at 255 so the byte cast can't wrap;
			// timeCount 300 gives full white.
			byte val = (byte)(timeCount > 255 ? 255 : timeCount);
			this.SetColor(val, val, val);
			this.DrawStringMiddle("GAME OVER", 395, 285);
		}

        private void DrawEffectEvent() {
			//現在何も書かないでおく
        }

		public override void DrawMessage(GameTime gameTime) {
			// The half-opacity backdrop is drawn first so the text below sits on top of it.
			this.DrawPolygon(OPACITY_HALF);

			this.SetColorWhite();
			//メッセージな型の数があるけど、両方表示を行う
			if (errMsg != null && errMsg != "") {
				this.DrawString(errMsg, 257, 207);
			}
			if (confirmMsg != null && confirmMsg.Count > 0) {
				for (int i = 0; i < confirmMsg.Count; i++) {
					this.DrawString(confirmMsg[i].ToString(), 205, 205 + i * 20);
				}
			}

			if (GetModeSub1st() == S1_EVENT) {
				// eId -1 means no event is active. Events reported by IsEventAnother also get no
				// message text here.
				if (eId == -1) {
					return;
				}
				if (GetGameEntity().IsEventAnother(eId)) {
					return;
				}
				//メッセージ枠は一部で勝手に表示される。
				this.SetColorWhite();
				for (int i = 0, j = 0; i < GetGameEntity().GetEventMessageLine(eId); ++i) {
					if (i > eLine - 3 && i <= eLine) {
						string str = (i == eLine && eCount < GetGameEntity().GetEventMessage(eId, i).Length ? GetGameEntity().GetEventMessage(eId, i).Substring(0, eCount) : GetGameEntity().GetEventMessage(eId, i));
						this.DrawString(str, 10, 505 + j * 20);
						j++;
					}
				}
				// For a selection event whose last line is fully revealed, only the color is
				// reset; nothing else is drawn in this method.
				if (GetGameEntity().IsEventSelect(eId) && eLine == GetGameEntity().GetEventMessageLine(eId) - 1 && eCount >= GetGameEntity().GetEventMessage(eId, GetGameEntity().GetEventMessageLine(eId) - 1).Length) {
					SetColorWhite();
				}
			}
		}

		/// <summary>
		/// Every Floor helper below goes through this property of the game entity.
		/// </summary>
		private Floor GetFloor() {
			return GetGameEntity().Floor;
		}

		private Monster GetMonster(int r, int m) {
			return GetFloor().GetRoomNest(r).GetMonster(m);
		}

		private Monster GetMonster(int f, int r, int m) {
			return GetFloor().GetRoomNest(f, r).GetMonster(m);
		}

		private Venturer GetVenturer(int v) {
			return GetFloor().GetVenturer(v);
		}

		/// <summary>
		/// A linear search by Id over the game entity's venturer list, which differs from the Floor
		/// list that GetVenturer(int) reads. Returns null when no venturer has that Id.
		/// </summary>
		private Venturer GetVenturerId(int id) {
			for (int i = 0; i < GetGameEntity().GetVenturerCount(); ++i) {
				Venturer vt = GetGameEntity().GetVenturer(i);
				if (vt.Id == id) {
					return vt;
				}
			}
			return null;
		}

		private Venturer GetVenturer(int f, int v) {
			return GetFloor().GetVenturer(f, v);
		}

		private RoomNest GetRoomNest(int f, int r) {
			return GetFloor().GetRoomNest(f, r);
		}

		private RoomNest GetRoomNest(int r) {
			return GetFloor().GetRoomNest(r);
		}

		private RoomBoss GetRoomBoss(int f, int r) {
			return GetFloor().GetRoomBoss(f, r);
		}

		private RoomBoss GetRoomBoss(int r) {
			return GetFloor().GetRoomBoss(r);
		}

		private RoomBase GetRoom(int r) {
			return GetFloor().GetRoom(r);
		}

		private RoomBase GetRoom(int f, int r) {
			return GetFloor().GetRoom(f, r);
		}

		private RoomTrap GetRoomTrap(int r) {
			return GetFloor().GetRoomTrap(r);
		}

		private RoomTrap GetRoomTrap(int f, int r) {
			return GetFloor().GetRoomTrap(f, r);
		}

		private RoomTreasure GetRoomTreasure(int r) {
			return GetFloor().GetRoomTreasure(r);
		}

		private RoomTreasure GetRoomTreasure(int f, int r) {
			return GetFloor().GetRoomTreasure(f, r);
		}

		private bool IsRoomBoss(int f, int r) {
			return GetFloor().GetRoom(f, r).IsBoss();
		}

		private bool IsRoomBoss(int r) {
			return GetFloor().GetRoom(r).IsBoss();
		}

		private bool IsRoomTrap(int f, int r) {
			return GetFloor().GetRoom(f, r).IsTrap();
		}

		private bool IsRoomTrap(int r) {
			return GetFloor().GetRoom(r).IsTrap();
		}

		private bool IsRoomTreasure(int f, int r) {
			return GetFloor().GetRoom(f, r).IsTreasure();
		}

		private bool IsRoomTreasure(int r) {
			return GetFloor().GetRoom(r).IsTreasure();
		}

		private bool IsRoomNest(int f, int r) {
			return GetFloor().GetRoom(f, r).IsNest();
		}

		private bool IsRoomNest(int r) {
			return GetFloor().GetRoom(r).IsNest();
		}

		private byte GetFloorPart(int x, int y) {
			return GetFloor().GetFloorPart(x, y);
		}

		/// <summary>
		/// The wrapper takes the floor first, but Floor.GetFloorPart takes it last; SetFloorPart
		/// below swaps the order the same way.
		/// </summary>
		private byte GetFloorPart(int f, int x, int y) {
			return GetFloor().GetFloorPart(x, y, f);
		}

		private int GetRoomCount(int f) {
			return GetFloor().GetRoomCount(f);
		}

		private int GetVenturerCount() {
			return GetFloor().GetVenturerCount();
		}

		private int GetRoomCount() {
			return GetFloor().GetRoomCount();
		}

		private int GetMonsterCount(int r) {
			return GetFloor().GetRoomNest(r).GetMonsterCount();
		}

		private int GetFloorMaxY() {
			return GetFloor().GetFloorMaxY();
		}

		private int GetFloorMaxX() {
			return GetFloor().GetFloorMaxX();
		}

		private int GetMonsterCount(int f, int r) {
			return GetFloor().GetRoomNest(f, r).GetMonsterCount();
		}

		private int GetVenturerCount(int f) {
			return GetFloor().GetVenturerCount(f);
		}

		private int GetFloorCount() {
			return GetFloor().GetCount();
		}

		private int GetFloorMaxY(int f) {
			return GetFloor().GetFloorMaxY(f);
		}

		private int GetFloorMaxX(int f) {
			return GetFloor().GetFloorMaxX(f);
		}
		
		private void SetFloorPart(int x, int y, byte p) {
			GetFloor().SetFloorPart(x, y, p);
		}

		private void SetFloorPart(int f, int x, int y, byte p) {
			GetFloor().SetFloorPart(x, y, p, f);
		}

		/// <summary>
		/// Width, height and start coordinates are cast to byte, so they must lie in 0–255 to
		/// arrive unchanged.
		/// </summary>
		private void AddFloor(int w, int h, int startX, int startY, short cost) {
			GetFloor().AddFloor((byte)w, (byte)h, (byte)startX, (byte)startY, cost);
		}
		
		private void AddRoomBoss(int index, byte x, byte y) {
			// A boss room is added with the current floor's maximum cost, narrowed to short.
			GetFloor().AddRoomBoss(GetSelectingRoomBoss(index), x, y, (short)GetFloorCostMax());
		}

		private void AddRoomNest(int index, byte x, byte y) {
			GetFloor().AddRoomNest(GetSelectingRoomNest(index), x, y);
		}

		private void AddRoomTrap(int index, byte x, byte y) {
			GetFloor().AddRoomTrap(GetSelectingRoomTrap(index), x, y);
		}
		
		private void AddRoomTreasure(int index, byte x, byte y) {
			GetFloor().AddRoomTreasure(GetSelectingRoomTreasure(index), x, y);
		
		}

		/// <summary>
		/// Scans cells row by row and returns a coordinate of the first cell under the mouse, or -1
		/// when the mouse is off the map. The X and Y getters each run their own full scan.
		/// </summary>
		private int GetMouseOverMeasure(bool isX) {
			for (int y = 0; y < GetFloorMaxY(); ++y) {
				for (int x = 0; x < GetFloorMaxX(); ++x) {
					if (IsMouseOverMeasure(x, y)) {
						return (!isX ? y : x);
					}
				}
			}
			return -1;
		}

		private int GetMouseOverMeasureX() {
			return GetMouseOverMeasure(true);
		}

		private int GetMouseOverMeasureY() {
			return GetMouseOverMeasure(false);
		}

		/// <summary>
		/// An isometric diamond test. Cell (x,y) is centred horizontally at mapStartX + mSize * (x
		/// - y), and its top is at mapStartY + mSize / 2 * (x + y). A bounding-box check comes
		/// first, then dx and dy are measured from the cell centre. The point counts as inside when
		/// dy is under half of (mSize - dx). For example, with mSize 32 and dx 16 the point is
		/// inside only if dy * 100 / 16 &lt; 50, that is dy ≤ 7.
		/// </summary>
		private bool IsMouseOverMeasure(int x, int y) {
			bool isOver = false;
			//x座標検索
			if(this.GetMouseX() > mapStartX + mSize * (x - y - 1) && this.GetMouseX() < mapStartX + mSize * (x - y + 1)) {
				//y座標検索。大まかな座標は出せた。
				if(this.GetMouseY() > mapStartY + mSize / 2 * (x + y) && this.GetMouseY() < mapStartY + mSize / 2 * (x + y + 2)) {
					int dx = (this.GetMouseX() > mapStartX + mSize * (x - y) ? this.GetMouseX() - (mapStartX + mSize * (x - y)) : mapStartX + mSize * (x - y) - this.GetMouseX());
					int dy = (this.GetMouseY() > mapStartY + mSize / 2 * (x + y + 1) ? this.GetMouseY() - (mapStartY + mSize / 2 * (x + y + 1)) : mapStartY + mSize / 2 * (x + y + 1) - this.GetMouseY());
					if(((mSize - dx) == 0) || (dy * 100 / (mSize - dx)) < 50) {
						isOver = true;
					}
				}
			}
			return isOver;
		}
		/*
		 * 以下階層の操作
		 */
		private void FloorUp() {
			// These navigation helpers pass straight to Floor and do no range checks of their own.
			GetFloor().Up();
		}

		private void FloorLast() {
			GetFloor().LastFloor();
		}

		private void FloorUp5() {
			GetFloor().Up5();
		}

		private void FloorReset() {
			GetFloor().Reset();
		}

		private void FloorDown5() {
			GetFloor().Down5();
		}

		private void FloorDown() {
			GetFloor().Down();
		}

		private int GetFloorNumber() {
			return GetFloor().GetFloorNumber();
		}

		private void ApproachNextFloor(Venturer vt) {
			GetFloor().ApproachNextFloor(vt);
		}

		private void AddVenturer(Venturer vt, int f) {
			GetFloor().AddVenturer(vt, f);
		}

		private void RemoveVenturer(Venturer vt, int f) {
			GetFloor().RemoveVenturer(vt, f);
		}

		public bool IsAppearBoss(int f, int r) {
			return GetRoomBoss(f, r).IsAppear();
		}

		public bool IsBattleBoss(int f, int r) {
			return GetRoomBoss(f, r).IsBattle();
		}

		public Monster GetBoss(int f, int r) {
			return GetRoomBoss(f, r).GetBoss();
		}

		public Monster GetBossData(int r) {
			return GetRoomBoss(r).GetBossData();
		}

		public Monster GetBossData(int f, int r) {
			return GetRoomBoss(f, r).GetBossData();
		}
		
		public void RemoveRoom(int r) {
			GetFloor().RemoveRoom(r);
		}

		/// <summary>
		/// Selecting helpers read from the game entity's catalog by index. The overloads without an
		/// argument use the current bIndex.
		/// </summary>
		private RoomBoss GetSelectingRoomBoss(int index) {
			return GetGameEntity().GetRoomBoss(index);
		}

		private RoomBoss GetSelectingRoomBoss() {
			return GetSelectingRoomBoss(bIndex);
		}

		private RoomNest GetSelectingRoomNest(int index) {
			return GetGameEntity().GetRoomNest(index);
		}

		private RoomNest GetSelectingRoomNest() {
			return GetSelectingRoomNest(bIndex);
		}

		private RoomTrap GetSelectingRoomTrap(int index) {
			return GetGameEntity().GetRoomTrap(index);
		}

		private RoomTrap GetSelectingRoomTrap() {
			return GetSelectingRoomTrap(bIndex);
		}

		private RoomTreasure GetSelectingRoomTreasure(int index) {
			return GetGameEntity().GetRoomTreasure(index);
		}

		private RoomTreasure GetSelectingRoomTreasure() {
			return GetSelectingRoomTreasure(bIndex);
		}

		private int GetFloorCost(int f) {
			return GetFloor().GetCost(f);
		}

		private int GetFloorCost() {
			return GetFloor().GetCost();
		}

		private int GetFloorCostMax(int f) {
			return GetFloor().GetCostMax(f);
		}

		private int GetFloorCostMax() {
			return GetFloor().GetCostMax();
		}

		private int GetTreasureIndex() {
			// The treasure catalog uses the shared list hit test with a page size of 10.
			return GetListNumber(10, GetGameEntity().GetRoomTreasureCount());
		}

		private int GetMonsterIndex() {
			// Only nests whose capacity on the current floor is above zero are listed. j counts
			// only listed rows, so a hit row matches the drawn row. The hit band runs from y - 17
			// to y + 33, 50 px in all. Returns the nest's Id, not its list position.
			for (int i = 0, j = 0; i < GetGameEntity().GetRoomNestCount(); ++i) {
				RoomNest rn = GetSelectingRoomNest(i);
				if (rn.GetMaxCount(GetFloorNumber()) > 0) {
					int y = MNS_LIST_Y + j * MNS_LIST_H;
					if (this.GetMouseX() > MNS_LIST_X && this.GetMouseX() < MNS_LIST_X2 &&
						this.GetMouseY() >= y - 17 && this.GetMouseY() < y + 33) {
						return rn.Id;
					}
					j++;
				}
			}
			return -1;
		}

		private int GetBossIndex() {
			// Four fixed boss rows use the same band as the nest list. Returns the row index, 0–3.
			for (int i = 0; i < 4; ++i) {
				int y = MNS_LIST_Y + i * MNS_LIST_H;
				if (this.GetMouseX() > MNS_LIST_X && this.GetMouseX() < MNS_LIST_X2 &&
					this.GetMouseY() >= y - 17 && this.GetMouseY() < y + 33) {
					return i;
				}
			}
			return -1;
		}

		/*
		 * 以下は登録数ごとに変動するボタン
		 */

		private int GetTrapIndex() {
			return GetListNumber(10, GetGameEntity().GetRoomTrapCount());
		}

		/// <summary>
		/// Rows are 50 px tall starting at y 90. The first row is offset by bPage * size, and the
		/// loop is bounded by 10 rows and by max. With a mouse y of 215, row i = 2 (190–240) is
		/// hit, giving index bPage * size + 2. Because the bounds are strict, a y exactly on a row
		/// edge hits nothing.
		/// </summary>
		private int GetListNumber(int size, int max) {
			int index = -1;
			for (int i = 0, j = bPage * size; i < 10 && j < max; ++i, j++) {
				if (this.GetMouseX() > 150 && this.GetMouseX() < 795 &&
					this.GetMouseY() > 90 + i * 50 && this.GetMouseY() < 90 + (i + 1) * 50) {
					index = j;
					break;
				}
			}
			return index;
		}
		/*
		 * 以上は登録数ごとに変動するボタン
		 */

		/*
		 * ボタンクラスでしない理由はイベントボタンでやるから
		 */
		private int GetRoomBossMana() {
			// Only floor numbers 4, 8, 12 and 16 return a mana amount; for example floor 8 gives
			// 20000. Every other floor gives -1.
			int val = -1;
			switch (GetFloorNumber()) {
				case 4:
					val = 10000;
					break;
				case 8:
					val = 20000;
					break;
				case 12:
					val = 30000;
					break;
				case 16:
					val = 50000;
					break;

			}
			return val;
		}

		protected int GetSaveDataNumber() {
			// Ten save slots 45 px apart, each with a hit band 41 px tall (84 + 45i to 125 + 45i),
			// so the 4 px between bands select nothing.
			for (int i = 0; i < 10; ++i) {
				if (this.GetMouseX() > 124 && this.GetMouseX() < 661 &&
					this.GetMouseY() > 84 + i * 45 && this.GetMouseY() < 125 + i * 45) {
					return i;
				}
			}
			return -1;
		}
    }
}
