/*
 * Checks the time-driven rules of ControlMain by calling its private methods through Play.Call
 * inside OnFrame. All state changes thus happen on the game thread between frames, while the
 * command screen keeps time stopped. CommandScreen starts a fresh game and puts it in command mode
 * without clicking through the opening. Each test builds floors, rooms and adventurers by hand and
 * asserts on HP, mana, positions, directions and event ids. The last test also clicks the real
 * screen and reads events with Play.Read. Like the option tests, these run in child processes
 * through GameProcess.
 */
using System;

using MakeDungeon.Character;
using MakeDungeon.Const;
using MakeDungeon.Controller;
using MakeDungeon.Entity;
using MakeDungeon.Entity.Room;
using Xunit;

namespace MakeDungeon.Tests
{
	// 時間の進行が頼る規則: 戦闘のダメージと死、冒険者の到着、巣の繁殖とマナ、後のイベントの起点
	// (本物の ControlMain のメソッドを、ゲームのスレッドでコマンド画面のまま呼ぶ)
	public class SimulationTests
	{
		// 新しいゲームをイベント 0 を済ませたコマンド画面にする (時間は止まっている)
		private static Play CommandScreen()
		{
			Play p = Play.Fresh();
			p.NewGame();
			p.OnFrame(() =>
			{
				// Marking event 0 as done keeps it from starting again. eId -1 means no event, and
				// sub mode 2 is the command mode ToCommand waits for.
				p.Entity.EventExec(0);
				Play.Set(p.Main, "eId", -1);
				p.Main.SetModeSub1st(2);
			});
			return p;
		}

		[Fact]
		public void BattleTakesAttackLessDefenceAndADeadAdventurerPaysMana()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = CommandScreen())
			{
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.OnFrame(() =>
				{
					Monster m = new Monster(ge.GetRoomNest(0).GetMonsterData(), 1, 2, 1);
					ge.AddVenturer("アレン", "ven_f11", 3, 1, 1, 40, 0, 30, 1, 1, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					Venturer v = ge.GetVenturer(0);
					m.Attack = 10;
					Play.Call(cm, "Attack", m, v);
					// The first hit with attack 10 leaves 33 HP.
					Assert.Equal(33, v.Hp);
					v.Deffence = 20;
					Play.Call(cm, "Attack", m, v);
					// With defence 20, above the attack of 10, the hit still costs 1 HP (33 to
					// 32).
					Assert.Equal(32, v.Hp);
					// 眠っている相手には攻撃力そのまま、相手は目を覚ます
					v.Status = 4;
					Play.Call(cm, "Attack", m, v);
					Assert.Equal(22, v.Hp);
					Assert.Equal(0, v.Status);
					// 麻痺した者、倒れた者は攻撃しない
					m.Status = 2;
					// A paralysed monster (status 2) and one with 0 HP both leave the HP at 22.
					Play.Call(cm, "Attack", m, v);
					m.Status = 0;
					m.Hp = 0;
					Play.Call(cm, "Attack", m, v);
					Assert.Equal(22, v.Hp);

					// モンスターが倒れると冒険者に経験値とお金
					Assert.True((bool)Play.Call(cm, "IsEndBattle", m, v));
					Assert.Equal(m.Exp, v.TentExp);
					// Money is twice the monster's exp: exp 5 would give 10.
					Assert.Equal(m.Exp * 2, v.Money);
					// 冒険者が倒れるとモンスターに経験値
					m.Hp = 5;
					long exp = m.Exp;
					v.Hp = 0;
					Assert.True((bool)Play.Call(cm, "IsEndBattle", m, v));
					Assert.Equal(1, v.DeadCount);
					// The surviving monster gains 3 exp from the fallen adventurer.
					Assert.Equal(exp + 3, m.Exp);

					// 倒れた冒険者はダンジョンから消え、レベル × 50 のマナになる
					ge.Floor.AddVenturer(v, 0);
					long mana = ge.Mana;
					Play.Call(cm, "Move");
					// The adventurer is level 3, so 3 × 50 = 150 mana.
					Assert.Equal(mana + 150, ge.Mana);
					Assert.Equal(0, ge.Floor.GetVenturerCount(0));
					Assert.Equal(98, v.Status);
					Assert.Equal(1, ge.DeadCount);

					// 魔法が一つだけの者も唱える (炎は攻撃力の代わりに魔法の威力)
					ActionCommand fire = null;
					// Takes the first fire magic; the loop relies on the data having one.
					for (int i = 0; fire == null; i++)
					{
						fire = ge.GetMagic(i).Kind == MainConst.ACTION_FIRE ? ge.GetMagic(i) : null;
					}
					Monster caster = new Monster(ge.GetRoomNest(0).GetMonsterData(), 1, 2, 1);
					caster.AddMagic(fire);
					caster.Attack = 1;
					v.Deffence = 0;
					bool cast = false;
					// Casting is random, so the test retries up to 30 times with HP reset to 1000.
					// A cast shows as a loss of exactly fire.Power.
					for (int i = 0; i < 30 && !cast; i++)
					{
						v.Hp = 1000;
						Play.Call(cm, "Attack", caster, v);
						cast = v.Hp == 1000 - fire.Power;
					}
					Assert.True(cast);

					// 戦闘中に毒を消せば毒の状態も消える (毒消しを使い続けない)
					for (int i = 0; v.GetItemCount() == 0; i++)
					{
						if (ge.GetItem(i).Kind == MainConst.ACTION_POIZON)
						{
							v.AddItem(ge.GetItem(i));
						}
					}
					v.Status = MainConst.STS_POISON;
					v.AbnormalCount = 5;
					cm.AttackVenturer(v, caster);
					Assert.Equal(0, v.GetItemCount());
					Assert.Equal(MainConst.STS_NORMAL, v.Status);

					// 戦闘が一つ終わっても、その後の戦闘は同じ時に進む
					ge.InitBattleAction();
					ge.AddVenturer("ベル", "ven_f11", 1, 1, 1, 40, 0, 30, 3, 1, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					ge.AddVenturer("クロ", "ven_f11", 1, 1, 1, 40, 0, 30, 3, 5, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					ge.GetVenturer(1).Hp = 0;
					ge.BattleAction.Add(new Monster(ge.GetRoomNest(0).GetMonsterData(), 2, 1, 1), ge.GetVenturer(1));
					ge.BattleAction.Add(new Monster(ge.GetRoomNest(0).GetMonsterData(), 2, 5, 1), ge.GetVenturer(2));
					// The fallen adventurer's battle ends. The remaining battle is still counted
					// once in the same call.
					Play.Call(cm, "Battle");
					Assert.Equal(1, ge.GetBattleActionCount());
					Assert.Equal(1, ge.BattleAction.GetBattleCount(0));

					// ボスは隣の冒険者と一度だけ戦いを始める
					ge.InitBattleAction();
					// Adds floors until there are four; the boss stands at (4, 4) on the last
					// floor, index 3.
					for (int n = 2; n <= 4; n++)
					{
						ge.Floor.AddFloor(10, 10, 1, 1, (short)(n + 1));
					}
					ge.Floor.LastFloor();
					ge.Floor.AddRoomBoss(ge.GetRoomBoss(0), 4, 4, 0);
					RoomBoss rb = ge.Floor.GetRoomBoss(3, 0);
					rb.Appear();
					Venturer near = ge.GetVenturer(2);
					near.X = 5;
					near.Y = 4;
					near.Floor = 3;
					near.IsBattle = false;
					// Stoned with a count of 100 so the adventurer stays next to the boss through
					// both Move calls.
					near.Status = MainConst.STS_STONE;
					near.AbnormalCount = 100;
					ge.Floor.AddVenturer(near, 3);
					Play.Call(cm, "Move");
					Play.Call(cm, "Move");
					// Two Move calls still start only one battle with the adjacent adventurer.
					Assert.Equal(1, ge.GetBattleActionCount());

					// 倒れたボスは消え、その時に隣の冒険者と戦わない
					ge.InitBattleAction();
					near.IsBattle = false;
					rb.GetBoss().Hp = 0;
					Play.Call(cm, "Move");
					Assert.False(rb.IsAppear());
					Assert.Equal(0, ge.GetBattleActionCount());
				});
			}
		}

		[Fact]
		public void AdventurersArriveAtMidnightWithANameAndJobOfTheData()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = CommandScreen())
			{
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.OnFrame(() =>
				{
					// 地下2階まである (1 階だけで評判が 1 を超えることはない)
					ge.Floor.AddFloor(10, 10, 1, 1, 3);
					ge.Famous = 5;
					// 1441 minutes is one past the day mark at 1440, so no one arrives.
					ge.GameTime = 1440 + 1;
					Play.Call(cm, "ApproachVenturer");
					Assert.Equal(0, ge.GetVenturerCount());

					// 0:00 に一人来る (評判が人数より多い間)、評判 5 なら 0 時にそのまま入る
					ge.GameTime = 1440;
					Play.Call(cm, "ApproachVenturer");
					Assert.Equal(1, ge.GetVenturerCount());
					Venturer v = ge.GetVenturer(0);
					int name = Play.NameIndex(ge, v);
					Assert.True(name >= 0 && ge.IsUseVenturerName(name));
					VenturerJob job = v.Job;
					// Only jobs 0 to 3 can arrive.
					Assert.True(job.Id < 4);
					Assert.Equal(job.ImageName + ge.GetVenturerKind(name) + "1", v.ImageName);
					// HP and attack are random within [Default, Default + range - 1] of the job.
					Assert.InRange((int)v.HpMax, job.DefaultHp, job.DefaultHp + job.Hp - 1);
					Assert.InRange((int)v.Attack, job.DefaultAttack, job.DefaultAttack + job.Attack - 1);
					Assert.Equal(1, v.Lv);
					Assert.Equal(0, v.Status);
					Assert.Same(v, ge.Floor.GetVenturer(0, 0));
					Assert.Equal(1, v.X);
					// The newcomer is placed at (1, 1) on floor 0.
					Assert.Equal(1, v.Y);

					// 評判が人数を超えなければ来ない
					ge.Famous = 1;
					// 2880 is the next day mark, but a fame of 1 does not exceed the one
					// adventurer already there.
					ge.GameTime = 2880;
					Play.Call(cm, "ApproachVenturer");
					Assert.Equal(1, ge.GetVenturerCount());

					// レベルが上がっても、覚えた魔法は重ねて覚えない
					ge.AddVenturer("ミラ", "ven_f11", 10000, 1, 1, 40, 10, 30, 1, 1, 0, 10, 3, 360, 0, ge.GetVenturerJob(1));
					Venturer mage = ge.GetVenturer(1);
					Play.Call(cm, "VenturerLvUp", mage);
					int learnt = mage.GetMagicCount();
					// The second level-up must not add magic that is already learned.
					Play.Call(cm, "VenturerLvUp", mage);
					Assert.True(learnt > 0);
					Assert.Equal(learnt, mage.GetMagicCount());
				});
			}
		}

		[Fact]
		public void NestsBreedUpToTheirMaximumAndEachBirthCostsMana()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = CommandScreen())
			{
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.OnFrame(() =>
				{
					ge.Floor.AddRoomNest(ge.GetRoomNest(0), 1, 0);
					RoomNest rn = ge.Floor.GetRoomNest(0, 0);
					int max = rn.GetMaxCount(1);
					// Each birth costs Cost × monster level × 8. For example, Cost 2 at level 1
					// gives 16, so ten births would cost 160.
					int cost = rn.Cost * rn.GetMonsterData().Lv * 8;
					long mana = ge.Mana;
					int frames = 0;
					for (; frames < 1000 && rn.GetMonsterCount() == 0; frames++)
					{
						Play.Call(cm, "Move");
					}
					// The first birth comes after exactly BreedCount Move calls.
					Assert.Equal(rn.BreedCount, frames);
					Assert.Equal(mana - cost, ge.Mana);
					// Runs three breeding cycles beyond the maximum, so the count must stay capped
					// at 10.
					for (int i = 0; i < rn.BreedCount * (max + 3); i++)
					{
						Play.Call(cm, "Move");
					}
					Assert.Equal(10, max);
					Assert.Equal(max, rn.GetMonsterCount());
					Assert.Equal(mana - cost * max, ge.Mana);
				});
			}
		}

		[Fact]
		public void AdventurersGoForTheirFirstTargetAndTiredOnesTakeTheWayBack()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = CommandScreen())
			{
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.OnFrame(() =>
				{
					Floor f = ge.Floor;
					// These tiles are set to 1 on floor 0.
					foreach (int[] c in new[] { new[] { 1, 3 }, new[] { 2, 3 }, new[] { 3, 3 }, new[] { 5, 7 }, new[] { 4, 7 }, new[] { 5, 8 } })
					{
						f.SetFloorPart(c[0], c[1], 1);
					}
					f.AddRoomNest(ge.GetRoomNest(0), 3, 3);
					// The nest at (3, 3) gets one monster.
					f.GetRoomNest(0, 0).IncreaseMonster(1, 0);

					// 北を向いた (1,3): 先の上り階段 (順位 4) より、右隣の列のモンスター (順位 1) へ向かう
					ge.AddVenturer("アレン", "ven_f11", 1, 2, 1, 40, 0, 30, 1, 3, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					Venturer v = ge.GetVenturer(0);
					v.Direction = 0;
					v.MoveCount = 3;
					Play.Call(cm, "MoveCharacter", v);
					// The adventurer turns from direction 0 to 1 and steps from x 1 to 2.
					Assert.Equal(1, v.Direction);
					Assert.Equal(2, v.X);

					// 疲れて曲がり角 (5,7) に南向きで立つ: 戻る方角 (西) は行き止まりでない (東が行き止まり)
					ge.AddVenturer("カミラ", "ven_f11", 1, 2, 3, 40, 0, 30, 5, 7, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					v = ge.GetVenturer(1);
					// The turning point at (5, 7) has return direction 3. Direction 1 is recorded
					// as the last choice there and marked as a dead end.
					v.AddTurningPoint(0, 5, 7, 3, 9, false);
					v.Direction = 1;
					v.UpdateLastSelect(0);
					v.SetDeadEnd(0);
					v.Direction = 2;
					v.Fatigue = 1000;
					v.MoveCount = 3;
					Play.Call(cm, "MoveCharacter", v);
					// With fatigue 1000 it takes return direction 3 and steps from x 5 to 4.
					Assert.Equal(3, v.Direction);
					Assert.Equal(4, v.X);

					// 決めた進路 (東、その先は階の端) のある曲がり角で 15 回より長く待つと右へ曲がる
					byte[][] corner = { new byte[] { 9 }, new byte[] { 9, 1, 1 }, new byte[] { 1, 9, 1 } };
					ge.AddVenturer("ダン", "ven_f11", 1, 2, 1, 40, 0, 30, 9, 1, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					v = ge.GetVenturer(2);
					v.AppropriateFloor = 1;
					v.AddTurningPoint(0, 9, 1, MainConst.D_SOUTH, MainConst.D_EAST, false);
					v.Direction = MainConst.D_NORTH;
					// A wait count of 16 is past the 15 the test comment names.
					v.WaitCount = 16;
					Play.Call(cm, "Move", v, corner, 1, 1, 0);
					Assert.Equal(MainConst.D_EAST, v.Direction);

					// 右前のモンスターへは、途中の行のモンスターの列に壁があれば進めない (左と同じ)
					ge.AddVenturer("エド", "ven_f11", 1, 2, 1, 40, 0, 30, 6, 8, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					v = ge.GetVenturer(3);
					v.Direction = MainConst.D_NORTH;
					v.FieldView = 4;
					f.AddRoomNest(ge.GetRoomNest(0), 8, 6);
					f.GetRoomNest(0, 1).IncreaseMonster(0, 0);
					int view = (int)Play.Call(cm, "GetFieldView", v);
					// view + 2 rows: row b has 2b + 1 cells, and the last row has 3. With view 4
					// that gives 1, 3, 5, 7, 9 and 3.
					byte[][] field = new byte[view + 2][];
					for (int b = 0; b < field.Length; b++)
					{
						field[b] = new byte[b == field.Length - 1 ? 3 : b * 2 + 1];
						Array.Fill(field[b], (byte)1);
					}
					// The cell set to 9 in the row before the monster's blocks the path to it, so
					// Search returns false.
					field[view - 1][view + 1] = 9;
					Assert.False((bool)Play.Call(cm, "Search", v, field, view, view));

					// 弱った慎重な冒険者は、斜め後ろのモンスターから反対の斜め前へ逃げる
					ge.AddVenturer("リク", "ven_f11", 1, MainConst.CK_CAREFUL, 1, 40, 0, 30, 5, 5, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					v = ge.GetVenturer(4);
					v.Hp = 5;
					v.Direction = MainConst.D_NORTH;
					v.MoveCount = 3;
					foreach (int[] c in new[] { new[] { 5, 4 }, new[] { 6, 4 }, new[] { 5, 5 }, new[] { 4, 6 } })
					{
						f.SetFloorPart(c[0], c[1], 1);
					}
					f.AddRoomNest(ge.GetRoomNest(0), 4, 6);
					f.GetRoomNest(0, 2).IncreaseMonster(0, 0);
					Play.Call(cm, "MoveCharacter", v);
					// The adventurer ends at y 4, one row up from y 5.
					Assert.Equal(4, v.Y);

					// 落とし穴で下の階に落ちた歩みでは、下の階の同じマスの罠に掛からない
					RoomTrap pit = null, poison = null;
					for (int i = 0; i < ge.GetRoomTrapCount(); i++)
					{
						pit = ge.GetRoomTrap(i).TrapKind == MainConst.TRAP_PIT ? ge.GetRoomTrap(i) : pit;
						poison = ge.GetRoomTrap(i).TrapKind == MainConst.TRAP_POIZON ? ge.GetRoomTrap(i) : poison;
					}
					int rooms = f.GetRoomCount(0);
					f.AddFloor(10, 10, 1, 1, 3);
					f.Up();
					// Floor 1 gets rooms + 1 poison traps at (i, 0). The poison trap at (8, 9) is
					// then room rooms + 1 on floor 1, while the pit at (8, 9) is room rooms on
					// floor 0, as the loop below reads them.
					for (int i = 0; i <= rooms; i++)
					{
						f.AddRoomTrap(poison, (byte)i, 0);
					}
					f.AddRoomTrap(poison, 8, 9);
					f.Reset();
					f.AddRoomTrap(pit, 8, 9);
					foreach (RoomTrap rt in new[] { f.GetRoomTrap(0, rooms), f.GetRoomTrap(1, rooms + 1) })
					{
						rt.BreedTime = 1000;
						Play.Set(rt, "motion", (short)100);
					}
					f.SetFloorPart(7, 9, 1);
					f.SetFloorPart(8, 9, 1);
					ge.AddVenturer("フウ", "ven_f11", 1, 2, 1, 400, 0, 30, 7, 9, 0, 10, 3, 360, 0, ge.GetVenturerJob(0));
					v = ge.GetVenturer(5);
					v.AppropriateFloor = 2;
					v.Direction = MainConst.D_EAST;
					byte[][] open = { new byte[] { 1 }, new byte[] { 1, 1, 1 }, new byte[] { 1, 1, 1 } };
					Play.Call(cm, "Move", v, open, 1, 1, 0);
					// The adventurer ends on floor 1 with normal status, so the poison trap below
					// did not fire.
					Assert.Equal(1, v.Floor);
					Assert.Equal(MainConst.STS_NORMAL, v.Status);
				});
			}
		}

		[Fact]
		public void LaterEventsStartOnTheFourthTheDeepestAndTheTwentiethFloor()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = CommandScreen())
			{
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.OnFrame(() =>
				{
					// Adds 18 floors, 19 in all, sized 10 + f / 2.
					for (int f = 1; f < 19; f++)
					{
						ge.Floor.AddFloor((byte)(10 + f / 2), (byte)(10 + f / 2), 1, 1, (short)(f + 2));
					}
				});

				// 冒険者が最下階 (19 階) に届き、評判が階数を超えると、その階のイベント (19 + 13)
				p.OnFrame(() =>
				{
					ge.Famous = 19;
					ge.ArrivalFloor = 18;
					Play.Call(cm, "FloorAddEvent");
					// A fame of 19 does not exceed the 19 floors, so no event starts and the mode
					// stays 2.
					Assert.Equal(2, cm.GetModeSub1st());
					ge.Famous = 20;
					Play.Call(cm, "FloorAddEvent");
				});
				p.Read(32);
				Assert.Equal(2, cm.GetModeSub1st());
				Assert.True(ge.IsEventExec(32));

				// 地下4階を見ると 34
				for (int f = 2; f <= 4; f++)
				{
					// Clicks (476, 581) until the shown floor is 2, 3 and then 4.
					p.ClickUntil(476, 581, () => ge.Floor.GetFloorNumber() == f, "下階");
				}
				p.Read(34);
				Assert.Equal(2, cm.GetModeSub1st());

				// 19 階で下り階段を選ぶと 37、続く 38 はクリックを待って 39
				p.ClickUntil(612, 581, () => ge.Floor.GetFloorNumber() == 19, "最下階");
				p.ClickUntil(145, 57, () => cm.GetModeSub2nd() == 1, "建築");
				p.ClickUntil(42, 222, () => p.EventId == 37, "下り階段");
				p.Read(37);
				// One click moves through event 38 to event 39.
				p.ClickUntil(400, 530, () => p.EventId == 39, "event 38");
				p.Read(39);
				Assert.Equal(2, cm.GetModeSub1st());
				Assert.Equal(7, cm.GetModeSub3rd());
			}
		}
	}
}
