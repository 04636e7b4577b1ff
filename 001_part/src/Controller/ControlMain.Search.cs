/*
 * Chooses one step of a dungeon character's behaviour from the cells it can currently see. Search
 * first builds a short priority list of target categories from the character's kind and state. It
 * then scans every grid cell, converted to floor coordinates, and collects candidates as
 * [category, column, row] entries in grid coordinates. The candidates are reordered by priority. A
 * venturer standing on one takes the stairs or opens the treasure room there; otherwise the
 * character turns toward the first candidate when the cells between are open, and steps forward.
 * State is shared through the character (floor, turning points, wait count) and the game entity
 * (mana, deepest floor reached).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using MakeDungeon.Const;

namespace MakeDungeon.Controller
{
	/// <summary>
	/// ダンジョン内のキャラクターの行動を制御します。
	/// </summary>
	public partial class ControlMain : ControlBase
	{
		/// <summary>
		/// Returns false when nothing was done: too many waits, no candidate in view, a blocked
		/// path, or a monster facing a boss. Returns true when stairs, treasure or a same-cell
		/// target were handled, or when the path was clear, even if the step became an extra wait.
		/// blocks holds rows indexed by b and columns by x, and bcX and bcY give the character's
		/// own cell in that grid.
		/// </summary>
		private bool Search(MakeDungeon.Character.BattleCharacter bc,byte[][] blocks,int bcX,int bcY)
		{
			// Once WaitCount exceeds 5, a venturer skips the search entirely and returns false; a
			// monster keeps searching whatever its count.
			if(bc.WaitCount>5 && !bc.IsMonster())return false;//ウェイトが長い場合、モンスターはその限りではない

			ArrayList al=new ArrayList();//配列を使うと要素数を確定させなくてはならないのでArrayListを使用する
			//行動の優先順位を格納する 1:モンスター 2:宝箱 3:上り階段 4:下り階段 5:見渡し 6:すれ違い
			byte[] priolity=new byte[4];
			bool isFleeing=false;//モンスターから逃げるかどうかのフラグ
			bool canMove=false;//移動できるかどうか

			// standardView is combined with the row index b below to turn a grid cell back into
			// floor coordinates.
			int standardView=this.GetFieldView(bc);
			// Venturers fill all four slots, and earlier slots win in the final ranking. Which
			// list is used depends on Kind, IsTired, the HP ratio and whether Floor equals
			// AppropriateFloor; on that floor most lists hold 5 (look around) where off it they
			// hold 4 (down stairs).
			if(!bc.IsMonster())
			{
				switch(((MakeDungeon.Character.Venturer)bc).Kind)
				{
					// This kind never sets isFleeing, so monsters stay first and are approached
					// even when tired; a tired venturer takes the else branch and gets down stairs
					// instead of look-around.
					case MainConst.CK_FOOL:
						if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor && !((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							priolity[0]=1;
							priolity[1]=2;
							priolity[2]=5;
							priolity[3]=3;
						}
						else
						{
							priolity[0]=1;
							priolity[1]=2;
							priolity[2]=4;
							priolity[3]=3;
						}
						break;
					// When tired, it flees and ranks up stairs first. Below one third of HpMax
					// (integer division, e.g. HpMax 90 means Hp under 30) it flees but keeps
					// monsters first, so flee targets are still produced.
					case MainConst.CK_CAREFUL:
						if(((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							isFleeing=true;
							priolity[0]=3;
							priolity[1]=5;
							priolity[2]=1;
							priolity[3]=4;
						}
						else
						{
							if(bc.Hp<bc.HpMax/3)
							{
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
								{
									isFleeing=true;
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=5;
									priolity[3]=3;
								}
								else
								{
									isFleeing=true;
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=4;
									priolity[3]=3;
								}
							}
							else
							{
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
								{
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=5;
									priolity[3]=3;
								}
								else
								{
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=4;
									priolity[3]=3;
								}
							}
						}
						break;
					// Treasure is always first here; the tired list holds no monster code, so
					// isFleeing does not change any entry in that branch.
					case MainConst.CK_COMPLETE:
						if(((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							isFleeing=true;
							priolity[0]=2;
							priolity[1]=3;
							priolity[2]=5;
							priolity[3]=4;
						}
						else
						{
							if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
							{
								priolity[0]=2;
								priolity[1]=1;
								priolity[2]=5;
								priolity[3]=3;
							}
							else
							{
								priolity[0]=2;
								priolity[1]=4;
								priolity[2]=1;
								priolity[3]=3;
							}
						}
						break;
					// The HP threshold is half of HpMax (HpMax 51 gives 25, so Hp 24 or less
					// counts as low), and low HP here does not set isFleeing; when healthy and off
					// its floor, it puts down stairs first.
					case MainConst.CK_COOL:
						if(((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							isFleeing=true;
							priolity[0]=3;
							priolity[1]=5;
							priolity[2]=1;
							priolity[3]=4;
						}
						else
						{
							if(bc.Hp<bc.HpMax/2)
							{
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
								{
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=5;
									priolity[3]=3;
								}
								else
								{
									priolity[0]=1;
									priolity[1]=2;
									priolity[2]=4;
									priolity[3]=3;
								}
							}
							else
							{
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
								{
									priolity[0]=1;
									priolity[1]=5;
									priolity[2]=2;
									priolity[3]=3;
								}
								else
								{
									priolity[0]=4;
									priolity[1]=5;
									priolity[2]=2;
									priolity[3]=3;
								}
							}
						}
						break;
					case MainConst.CK_NORMAL:
						if(((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							isFleeing=true;
							priolity[0]=2;
							priolity[1]=3;
							priolity[2]=5;
							priolity[3]=4;
						}
						else
						{
							if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
							{
								priolity[0]=2;
								priolity[1]=1;
								priolity[2]=5;
								priolity[3]=3;
							}
							else
							{
								priolity[0]=2;
								priolity[1]=4;
								priolity[2]=1;
								priolity[3]=3;
							}
						}
						break;
					case MainConst.CK_SISSY:
						if(((MakeDungeon.Character.Venturer)bc).IsTired())
						{
							isFleeing=true;
							priolity[0]=3;
							priolity[1]=5;
							priolity[2]=1;
							priolity[3]=4;
						}
						else
						{
							// Below half HP it flees with the same first three slots as when
							// tired; the last slot is treasure on its appropriate floor and down
							// stairs elsewhere.
							if(bc.Hp<bc.HpMax/2)
							{
								isFleeing=true;
								priolity[0]=3;
								priolity[1]=5;
								priolity[2]=1;
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
									priolity[3]=2;
								else
									priolity[3]=4;
							}
							else
							{
								if(((MakeDungeon.Character.Venturer)bc).AppropriateFloor==((MakeDungeon.Character.Venturer)bc).Floor)
								{
									priolity[0]=1;
									priolity[1]=5;
									priolity[2]=2;
									priolity[3]=3;
								}
								else
								{
									priolity[0]=4;
									priolity[1]=5;
									priolity[2]=2;
									priolity[3]=3;
								}
							}
						}
						break;
				}
			}
			else
			{
				//モンスターの場合は冒険者とのすれ違いのみを探す
				priolity=new byte[1];
				// Monsters look only for venturers (code 6), so they never flee, take stairs or
				// open rooms.
				priolity[0]=6;
			}

			//ブロック単位でループ
			for(int b=0;b<blocks.Length;b++)
			{
				// h is the centre column of row b; in a 5-cell row h is 2, so x=2 maps to the
				// character's own X.
				int h=blocks[b].Length/2;//ブロックの半分の大きさを得る。
				//横ブロック単位でループ
				for(int x=0;x<blocks[b].Length;x++)
				{
					//向かう方向から現在位置を逆算する
					int fX=0;
					int fY=0;
					// The grid offsets are rotated by facing so one grid layout serves all four
					// directions. Facing north with standardView 3 and h 2, cell b=0, x=0 maps to
					// (X-2, Y-3). An unmatched direction leaves fX and fY at 0.
					switch(bc.Direction)
					{
						case MainConst.D_NORTH:
							fY=bc.Y+b-standardView;
							fX=bc.X+x-h;
							break;
						case MainConst.D_EAST:
							fY=bc.Y+x-h;
							fX=bc.X-b+standardView;
							break;
						case MainConst.D_SOUTH:
							fY=bc.Y-b+standardView;
							fX=bc.X-x+h;
							break;
						case MainConst.D_WEST:
							fY=bc.Y-x+h;
							fX=bc.X+b-standardView;
							break;
					}

					//優先順位の高い順にスキャンしていく
					for(int y=0;y<priolity.Length;y++)
					{
						// A continue inside this switch moves on to the next priority for the same
						// cell, so one cell can add entries for several categories.
						switch(priolity[y])
						{
							case 1://モンスターを発見
								// Without flight, the monster's own cell becomes the target, so
								// the character moves toward it.
								if(!IsExistMonster(bc.Floor,fX,fY))continue;
								if(isFleeing)
								{
									//逃げる場合はモンスターと反対側を目標にする
									int toX=0;
									int toY=0;
									// The flee target is a cell next to the character, on the side
									// away from the monster, still in grid coordinates. A monster
									// ahead (b<bcY) and left of centre gives (bcX+1, bcY+1).
									if(b<bcY)
									{
										toY=bcY+1;
										if(x<h)
											toX=bcX+1;
										else if(x>h)
											toX=bcX-1;
										else
											toX=bcX;
									}
									else if(b==blocks.Length-1)
									{
										toY=bcY-1;//一つ前の行の中央は bcX-1
										if(x==0)
											toX=bcX;
										else if(x==1)
											toX=bcX-1;
										else
											toX=bcX-2;
									}
									else
									{
										// On any other row, only the column moves, one step away
										// from the monster's column.
										toY=bcY;
										if(x<bcX)
											toX=bcX+1;
										else
											toX=bcX-1;
									}
									int[] item={priolity[y],toX,toY};
									al.Add(item);
								}
								else
								{
									int[] item={priolity[y],x,b};
									al.Add(item);
								}
								break;
							case 3://上り階段を発見
								if(blocks[b][x]!=MainConst.B_STAIR_UP)continue;
								//方向転換しないといけない場合はステイタスの判定
								bool isLastJunction=false;
								// A stair cell recorded as a turning point on this floor is taken
								// only when its start-point flag agrees with tiredness: tired
								// venturers use start points, fresh ones use the others. A
								// recorded cell that does not agree is dropped by the continue
								// below; an unrecorded stair is always added.
								for(int y1=0;y1<bc.GetTurningPointCount();y1++)
								{
									if(bc.GetTPX(y1)==fX && bc.GetTPY(y1)==fY && bc.GetTPFloor(y1)==bc.Floor)
									{
										isLastJunction=true;
										if((((MakeDungeon.Character.Venturer)bc).IsTired() && bc.IsStartPoint(y1)) || (!((MakeDungeon.Character.Venturer)bc).IsTired() && !bc.IsStartPoint(y1)))
										{
											int[] item={priolity[y],x,b};
											al.Add(item);
											break;
										}
									}
								}
								if(isLastJunction)continue;
								else
								{
									//直進
									int[] item={priolity[y],x,b};
									al.Add(item);
								}
								break;
							case 4://下り階段を発見
								// The same turning-point rule as for up stairs.
								if(blocks[b][x]!=MainConst.B_STAIR_DOWN)continue;
								bool isTurningPoint=false;
								for(int y1=0;y1<bc.GetTurningPointCount();y1++)
								{
									if(bc.GetTPX(y1)==fX && bc.GetTPY(y1)==fY && bc.GetTPFloor(y1)==bc.Floor)
									{
										isTurningPoint=true;
										if((((MakeDungeon.Character.Venturer)bc).IsTired() && bc.IsStartPoint(y1)) || (!((MakeDungeon.Character.Venturer)bc).IsTired() && !bc.IsStartPoint(y1)))
										{
											int[] item={priolity[y],x,b};
											al.Add(item);
											break;
										}
									}
								}
								if(isTurningPoint)continue;
								else
								{
									int[] item={priolity[y],x,b};
									al.Add(item);
								}
								break;
							case 2://宝箱を発見
								//宝箱のある部屋を取得する
								for(int s1=0;s1<this.GetRoomCount(bc.Floor);s1++)
								{
									// A room counts only if its position is this cell, it holds
									// treasure and its timer has passed.
									if(fX==this.GetRoom(bc.Floor,s1).X && fY==this.GetRoom(bc.Floor,s1).Y && this.GetRoom(bc.Floor,s1).IsTreasure() && this.GetRoom(bc.Floor,s1).IsPastTime())
									{
										int[] item={priolity[y],x,b};
										al.Add(item);
									}
								}
								break;
							case 5://見渡し
								// Look-around ignores the last row and any cell on the character's
								// own floor row or column, so only diagonal cells qualify. Of
								// those, it takes only turning points on this floor that are
								// neither the last one nor in the history, and whose start flag
								// agrees with tiredness.
								if(b>=blocks.Length-1 || fX==bc.X || fY==bc.Y)continue;
								for(int t=0;t<bc.GetTurningPointCount();t++)
								{
									//指定場所がターン地点で、最後のターン地点でも履歴にもなく、同じ階にあるか？
									if(fX==bc.GetTPX(t) && fY==bc.GetTPY(t) && !bc.IsLastTurningPoint(t) && !bc.IsExistTurningPointHistory(t) && bc.GetTPFloor(t)==bc.Floor)
									{
										//帰還フラグと出口フラグが合致するか？
										if((!((MakeDungeon.Character.Venturer)bc).IsTired() && !bc.IsStartPoint(t)) || (((MakeDungeon.Character.Venturer)bc).IsTired() && bc.IsStartPoint(t)))
										{
											int[] item={priolity[y],x,b};
											al.Add(item);
										}
									}
								}
								break;
							case 6://すれ違う
								// Any venturer in view is a candidate for a monster.
								if(this.IsExistVenturer(bc.Floor,fX,fY))
								{
									int[] item={priolity[y],x,b};
									al.Add(item);
								}
								break;
						}
					}
				}
			}

			//候補地点を優先順位の高い順に並べ直す(同じ順位は見つけた順)
			ArrayList ranked=new ArrayList();
			// The sort is stable: with priolity [2,1,5,3], all treasure entries come first in scan
			// order, then monster entries, and so on.
			for(int y=0;y<priolity.Length;y++)
			{
				foreach(int[] item in al)
				{
					if(item[0]==priolity[y])ranked.Add(item);
				}
			}
			al=ranked;

			//アクション候補地点が格納された配列の数で判断する
			if(al.Count==0)return false;
			//現在地が候補地点になっているか捜す。
			for(int h=0;h<al.Count;h++)
			{
				int[] appoint=(int[])al[h];
				int pointY=appoint[2];
				int pointX=appoint[1];
				// Only venturers act on standing on a candidate; a monster falls through to the
				// same-cell check below and returns true.
				if(pointX==bcX && pointY==bcY && !bc.IsMonster())
				{
					//下り階段発見後
					if(blocks[pointY][pointX]==MainConst.B_STAIR_DOWN)
					{
						//ひとまず地点を正式記録しておく
						if(GetTpIndex(bc)==-1)bc.AddTurningPoint();
						// The turning point is recorded before leaving unless GetTpIndex already
						// finds one. The game's deepest floor is raised, and FloorAddEvent fired,
						// only when this venturer sets a new record.
						this.ApproachNextFloor((MakeDungeon.Character.Venturer)bc);
						if(this.GetGameEntity().ArrivalFloor<((MakeDungeon.Character.Venturer)bc).ArrivalFloor)
						{
							this.GetGameEntity().ArrivalFloor=(short)((MakeDungeon.Character.Venturer)bc).ArrivalFloor;
							this.FloorAddEvent();
						}
						return true;
					}
					else if(blocks[pointY][pointX]==MainConst.B_STAIR_UP)//上り階段を発見後
					{
						// Floor 0 ends the trip. Otherwise the venturer is removed from this
						// floor's list before Floor is decremented and added after, so each list
						// sees the floor it belongs to.
						if(bc.Floor==0)//地上に上がったら終わり
						{
							this.ReturnVenturer((MakeDungeon.Character.Venturer)bc);
						}
						else//一つ上がったら帰還フラグと出口を探索
						{
							//上がる前に正式記録しておく
							if(GetTpIndex(bc)==-1)bc.AddTurningPoint();
							RemoveVenturer((MakeDungeon.Character.Venturer)bc,bc.Floor);
							bc.Floor--;
							AddVenturer((MakeDungeon.Character.Venturer)bc,bc.Floor);
							//出口判定を作る
							bool isStart=false;
							// An arrival cell with no turning point on the upper floor becomes a
							// start point; tired venturers later prefer start points when choosing
							// stairs and turning points.
							for(int s=0;s<bc.GetTurningPointCount();s++)
							{
								if(bc.X==bc.GetTPX(s) && bc.Y==bc.GetTPY(s) && bc.Floor==bc.GetTPFloor(s))
								{
									isStart=true;
									break;
								}
							}
							if(!isStart)bc.AddStartPoint();
						}
						return true;
					}
					else if(appoint[0]==2)
					{
						//宝箱のある部屋に到着した場合
						for(int r=0;r<GetRoomCount(bc.Floor);r++)
						{
							// Only treasure rooms at the venturer's position with an elapsed timer
							// are opened; ResetTime below restarts the timer.
							if(!GetRoom(bc.Floor,r).IsTreasure())continue;
							if(GetRoom(bc.Floor,r).X==bc.X && GetRoom(bc.Floor,r).Y==bc.Y && GetRoom(bc.Floor,r).IsPastTime())
							{
								//宝箱の中身を決める
								ArrayList treasureItems=new ArrayList();
								for(int s=0;s<this.GetGameEntity().GetItemCount();s++)
								{
									MakeDungeon.Entity.ActionCommand ac=this.GetGameEntity().GetItem(s);
									//宝箱のランクを決める
									int combinedFloor=this.GetRoomTreasure(bc.Floor,r).Rank+(bc.Floor/4);
									if(bc.Floor>17)combinedFloor++;
									if(combinedFloor>9)combinedFloor=9;
									// An item qualifies if its rank lies in
									// combinedFloor-2..combinedFloor, or, once combinedFloor
									// exceeds 2, if it is a LAST_FLOOR or RETURN action. Its
									// weight (10-rank)^2 favours low ranks: with combinedFloor 5,
									// rank 4 weighs 36 and rank 5 weighs 25.
									int treasureCoefficient=((ac.Rank>=combinedFloor-2 && ac.Rank<=combinedFloor) || combinedFloor>2 && (ac.Kind==MainConst.ACTION_LAST_FLOOR || ac.Kind==MainConst.ACTION_RETURN))?(10-ac.Rank)*(10-ac.Rank):0;
									// A weight of 36 keeps the item when the random number mod 100
									// is between 0 and 36.
									if(treasureCoefficient>0 && treasureCoefficient>=this.GetRandomNumber()%100)
									{
										treasureItems.Add(ac);
									}
								}
								// 空の場合は既定のアイテムを入れておく
								if(treasureItems.Count==0)
									treasureItems.Add(this.GetGameEntity().GetItem(2));
								// With a single item no random number is drawn; item index 2 is
								// the fallback when nothing qualified.
								int getIndex=treasureItems.Count==1?0:this.GetRandomNumber()%treasureItems.Count;
								// The mana cost is the item's rank times 100, so a rank 4 item
								// costs 400.
								this.GetGameEntity().Mana-=((MakeDungeon.Entity.ActionCommand)(treasureItems[getIndex])).Rank*100;
								((MakeDungeon.Character.Venturer)bc).AddItem((MakeDungeon.Entity.ActionCommand)(treasureItems[getIndex]));
								GetRoom(bc.Floor,r).ResetTime();
							}
						}
						return true;
					}
				}
			}

			canMove=true;
			// The first ranked entry is the highest-priority candidate found earliest in the scan.
			int[] target=(int[])al[0];
			int nonScrX=target[1];
			int nonScrY=target[2];
			//膠着状態防止 次の移動地点が同じだったら終了を返す
			if(nonScrX==bcX && nonScrY==bcY)return true;

			//方向転換の必要があるのか？
			if(nonScrY<bcY)
			{
				// When the target is ahead, every row from the character's row toward the target
				// must be free of walls and doors. Each row is checked from its own centre toward
				// the target side, as far as the target's distance from centre; no turn is made. A
				// target in column 0 of a 5-cell row gives centerDistance 2.
				int moveColumn=blocks[nonScrY].Length/2;//ブロックの中央地点

				//中央からの距離
				int centerDistance=nonScrX<moveColumn?moveColumn-nonScrX:nonScrX-moveColumn;

				for(int f=bcY-1;f>=nonScrY;f--)
				{
					if(moveColumn==nonScrX)
					{
						//中央の列に移動できないブロックがあるか
						if(blocks[f][blocks[f].Length/2]==MainConst.B_WALL || blocks[f][blocks[f].Length/2]==MainConst.B_DOOR)
						{
							canMove=false;
							break;
						}
					}
					else if(nonScrX<moveColumn)
					{
						int midLocation=blocks[f].Length/2;
						for(int d=midLocation-centerDistance;d<=midLocation;d++)
						{
							if(blocks[f][d]==MainConst.B_WALL || blocks[f][d]==MainConst.B_DOOR)
							{
								canMove=false;
								break;
							}
						}
						if(!canMove)break;
					}
					else
					{
						int midLocation=blocks[f].Length/2;
						for(int d=midLocation;d<=midLocation+centerDistance;d++)
						{
							if(blocks[f][d]==MainConst.B_WALL || blocks[f][d]==MainConst.B_DOOR)
							{
								canMove=false;
								break;
							}
						}
						if(!canMove)break;
					}
				}
			}
			else if(nonScrY==bcY)
			{
				// When the target is on the character's own row, the cells strictly between must
				// be open before the character turns toward it; the forward step below then
				// follows in the same call.
				if(nonScrX<bcX)
				{
					for(int s=bcX-1;s>nonScrX;s--)
					{
						if(blocks[nonScrY][s]==MainConst.B_WALL || blocks[nonScrY][s]==MainConst.B_DOOR)
						{
							canMove=false;
							break;
						}
					}
					if(canMove)
						this.TurnLeft(bc);
				}
				else if(nonScrX>bcX)
				{
					for(int s=bcX+1;s<nonScrX;s++)
					{
						if(blocks[nonScrY][s]==MainConst.B_WALL || blocks[nonScrY][s]==MainConst.B_DOOR)
						{
							canMove=false;
							break;
						}
					}
					if(canMove)
						this.TurnRight(bc);
				}
			}
			else if(nonScrX==0)
			{
				//通路があるか
				if(blocks[nonScrY][1]!=MainConst.B_WALL && blocks[nonScrY][1]!=MainConst.B_DOOR)
				{
					// When the target is behind in column 0, the character turns back if cell 1 of
					// that row is open. Otherwise it turns left if the cell one row nearer at
					// bcX-1 is open.
					this.TurnBack(bc);
				}
				else if(blocks[nonScrY-1][bcX-1]!=MainConst.B_WALL && blocks[nonScrY-1][bcX-1]!=MainConst.B_DOOR)
				{
					this.TurnLeft(bc);
				}
				else
				{
					canMove=false;
				}
			}
			else if(nonScrX==1)
			{
				// Column 1 turns back without checking any cell.
				this.TurnBack(bc);
			}
			else
			{
				//通路があるか
				if(blocks[nonScrY][1]!=MainConst.B_WALL && blocks[nonScrY][1]!=MainConst.B_DOOR)
				{
					// The mirrored case: turn back through cell 1, else turn right through bcX+1
					// on the nearer row.
					this.TurnBack(bc);
				}
				else if(blocks[nonScrY-1][bcX+1]!=MainConst.B_WALL && blocks[nonScrY-1][bcX+1]!=MainConst.B_DOOR)
				{
					this.TurnRight(bc);
				}
				else
				{
					canMove=false;//通路がない
				}
			}

			//移動できる場合
			if(canMove)
			{
				//ボスのいる階で前方にボスがいる場合、モンスターは移動しない
				if(bc.IsMonster() && bc.Floor%4==3 && this.IsExistFrontBoss(bc))return false;
				//前方が壁でない場合
				if(!IsWall(bc))
				{
					//前方にキャラクターがいないか、疲れた冒険者なら前進する
					if(!this.IsExistCharacter(bc,bc.Direction) || (!bc.IsMonster() && ((MakeDungeon.Character.Venturer)bc).IsTired()))
					{
						// Before stepping, the last selection is recorded for the turning point
						// the character stands on, if any.
						if(GetTpIndex(bc)!=-1)bc.UpdateLastSelect(GetTpIndex(bc));
						this.Progress(bc);
						return canMove;
					}
				}
				// A wall or another character in front costs one wait; after more than five waits
				// a venturer stops searching at the top of this method.
				bc.WaitCount++;
			}
			return canMove;
		}
	}
}
