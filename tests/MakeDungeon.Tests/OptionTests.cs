/*
 * Tests the in-game options menu (save, load, return to title, settings) by clicking through a
 * live GameMain. It also tests one full save and reload of a GameEntity without a window. The
 * clicking tests return at once in the parent process and run in their own child process through
 * GameProcess.IsChild. Each starts a fresh game at the command screen through Option, then after
 * each click waits on the confirm text, the message text or mode numbers.
 * SaveThenLoadRestoresTheWholeGame builds a varied state on master data, saves it to slot 7, loads
 * it into a second entity and compares the two with Describe.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using GameCommonXna.Utils;

using MakeDungeon.Character;
using MakeDungeon.Entity;
using MakeDungeon.Entity.Room;
using MakeDungeon.Utils;
using Xunit;

namespace MakeDungeon.Tests
{
	// 設定: セーブ、ロード、タイトルへ、環境設定
	public class OptionTests
	{
		// マスターデータだけを読んだ GameEntity (セーブの置き場を作る)
		private static GameEntity MasterData()
		{
			// SaveData needs the save directory to exist. Play.MasterData also sets the current
			// directory to the base directory, so the relative save path lands here.
			Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "save"));
			return Play.MasterData();
		}

		private static int ItemOfKind(GameEntity ge, int kind)
		{
			// Returns the first item index of that kind. It throws when there is none, so the test
			// fails instead of adding a missing item.
			for (int i = 0; i < ge.GetItemCount(); i++)
			{
				if (ge.GetItem(i).Kind == kind)
				{
					return i;
				}
			}
			throw new Exception("no item of kind " + kind);
		}

		// セーブファイルに書かれるものを並べた文字列
		private static string Describe(GameEntity ge)
		{
			// One string per entity lets a single Assert.Equal show the first field that differs
			// after a reload.
			StringBuilder s = new StringBuilder();
			Floor f = ge.Floor;
			s.AppendFormat("time {0} mana {1} famous {2} dead {3} arrival {4} exp {5} scenario {6} floors {7} now {8}\n",
				ge.GameTime, ge.Mana, ge.Famous, ge.DeadCount, ge.ArrivalFloor, ge.Exp, ge.Scenario, f.GetCount(), f.GetFloorNumber());
			for (int i = 0; i < ge.GetEventCount(); i++)
			{
				s.Append(ge.IsEventExec(i) ? "1" : "0");
			}
			s.Append("\n");
			for (int i = 0; i < f.GetCount(); i++)
			{
				s.AppendFormat("floor {0}: {1}x{2} cost {3}\n", i, f.GetFloorMaxX(i), f.GetFloorMaxY(i), f.GetCostMax(i));
				for (int y = 0; y < f.GetFloorMaxY(i); y++)
				{
					for (int x = 0; x < f.GetFloorMaxX(i); x++)
					{
						s.Append(f.GetFloorPart(x, y, i));
					}
					s.Append("\n");
				}
				for (int j = 0; j < f.GetRoomCount(i); j++)
				{
					RoomBase r = f.GetRoom(i, j);
					s.AppendFormat(" room {0} {1} {2},{3} breed {4}", r.Kind, r.Id, r.X, r.Y, r.BreedTime);
					// Only nests and bosses carry extra state here; traps and treasures show only
					// the common room fields.
					if (r.IsNest())
					{
						RoomNest rn = f.GetRoomNest(i, j);
						s.AppendFormat(" exp {0} lv {1}", rn.Exp, rn.GetMonsterData().Lv);
						for (int k = 0; k < rn.GetMonsterCount(); k++)
						{
							s.Append(" | " + Character(rn.GetMonster(k)));
						}
					}
					else if (r.IsBoss())
					{
						RoomBoss rb = f.GetRoomBoss(i, j);
						// A boss that has not appeared is written as "-", so an appeared boss and
						// a hidden boss give different text.
						s.AppendFormat(" exp {0} lv {1} | {2}", rb.Exp, rb.GetBossData().Lv, rb.IsAppear() ? Character(rb.GetBoss()) : "-");
					}
					s.Append("\n");
				}
				for (int j = 0; j < f.GetVenturerCount(i); j++)
				{
					s.Append(" on floor: " + f.GetVenturer(i, j).Name + "\n");
				}
			}
			for (int i = 0; i < ge.GetVenturerCount(); i++)
			{
				Venturer v = ge.GetVenturer(i);
				s.AppendFormat("venturer {0} {1} {2} kind {3} job {4} hp {5}/{6} mp {7}/{8} agi {9} atk {10} def {11} fatigue {12}/{13} exp {14} money {15} tent {16} fv {17} arrival {18} appropriate {19} arms {20} armer {21} |",
					v.Name, v.ImageName, Character(v), v.Kind, v.Job.Id, v.Hp, v.HpMax, v.Mp, v.MpMax, v.Agi, v.Attack, v.Deffence,
					v.Fatigue, v.GetFatigueMaxBase(), v.Exp, v.Money, v.TentExp, v.FieldView, v.ArrivalFloor, v.AppropriateFloor, v.GetArmsId(), v.GetArmerId());
				for (int j = 0; j < v.GetItemCount(); j++)
				{
					s.Append(" item " + v.GetItem(j).Id);
				}
				for (int j = 0; j < v.GetMagicCount(); j++)
				{
					s.Append(" magic " + v.GetMagic(j).Id);
				}
				for (int j = 0; j < v.GetTurningPointCount(); j++)
				{
					s.AppendFormat(" tp {0} {1},{2} {3} {4} {5}", v.GetTPFloor(j), v.GetTPX(j), v.GetTPY(j), v.GetReturnDirection(j), v.GetDecisionDirection(j), v.IsStartPoint(j));
				}
				s.Append("\n");
			}
			return s.ToString();
		}

		private static string Character(BattleCharacter c)
		{
			// Shared by monsters, bosses and adventurers, so every character is compared on the
			// same fields.
			return string.Format("lv {0} f{1} {2},{3} dir {4} hp {5} sts {6} abn {7} move {8} search {9} battle {10}",
				c.Lv, c.Floor, c.X, c.Y, c.Direction, c.Hp, c.Status, c.AbnormalCount, c.MoveCount, c.Search, c.BattleIndex);
		}

		// 新規ゲームを始めて「設定」の中のボタン (0 セーブ … 3 環境設定) を押す
		private static Play Option(int button)
		{
			Play p = Play.AtCommand();
			// Sub mode 2nd becomes 4 once the options menu is open.
			p.ClickUntil(430, 57, () => p.Main.GetModeSub2nd() == 4, "設定");
			// Option buttons are 40 px apart from y 102: button 0 at 102, 1 at 142, 2 at 182, 3 at
			// 222. Sub mode 3rd becomes button + 1.
			p.ClickUntil(50, 102 + button * 40, () => p.Main.GetModeSub3rd() == button + 1, "option " + button);
			return p;
		}

		// はい/いいえ は y 307 (セーブ枠の 5 番と 6 番の間) で押す: 一度の押下が続けて読まれても枠を選ばない
		private static string Confirm(Play p)
		{
			// Reads the private confirmMsg list. An empty list means no yes/no dialog is open;
			// otherwise its first line is the question.
			ArrayList msg = Play.Get<ArrayList>(p.Main, "confirmMsg");
			return msg.Count == 0 ? "" : (string)msg[0];
		}

		[Fact]
		public void SaveWritesTheSlotAndListsIt()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Option(0))
			{
				// Save slots are 45 px apart: y 105 is the first slot and y 150 the second, which
				// the confirm text calls 2.
				p.ClickUntil(400, 150, () => Confirm(p) == "2番にセーブします。", "save confirm");
				p.ClickUntil(332, 307, () => p.Message == "セーブが完了しました", "saved");
				// The slot shown as 2 is written to save.1 and listed as number 1: shown numbers
				// start at 1, file numbers at 0.
				Assert.True(File.Exists("save/save.1"));
				Assert.Equal(1, p.Entity.GetSaveDataCount());
				Assert.Equal(1, p.Entity.GetSaveDataNumber(0));
				// 10000 is the mana of a fresh game at the command screen, which the load test
				// also expects after reloading.
				Assert.Equal(10000, p.Entity.GetSaveDataMana(0));

				// 使っている枠は上書きを尋ね、いいえで何もしない
				p.ClickUntil(600, 550, () => p.Message == null, "message closed");
				p.ClickUntil(400, 150, () => Confirm(p) == "2番のデータに上書きします。", "overwrite confirm");
				p.ClickUntil(462, 307, () => Confirm(p) == "", "いいえ");
				// After いいえ no fourth-level sub mode is selected, so nothing was overwritten.
				Assert.False(p.Main.IsSelectedModeSub4th());
			}
		}

		[Fact]
		public void LoadInGameBringsTheSavedGameBack()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Option(0))
			{
				p.ClickUntil(400, 105, () => Confirm(p) == "1番にセーブします。", "save confirm");
				p.ClickUntil(332, 307, () => p.Message == "セーブが完了しました", "saved");
				p.ClickUntil(600, 550, () => p.Message == null, "message closed");

				// セーブの後でゲームを変える
				p.Entity.GameTime = 5000;
				p.Entity.Mana = 7;
				p.Entity.Floor.SetFloorPart(5, 5, 1);
				p.Entity.EventExec(2);

				p.ClickUntil(50, 142, () => p.Main.GetModeSub3rd() == 2, "ロード");
				// The fifth slot at y 285 has no data. It shows a message instead of a confirm,
				// which the next assert checks.
				p.ClickUntil(400, 285, () => p.Message == "セーブデータがありません", "empty slot");
				Assert.Equal("", Confirm(p));
				p.ClickUntil(600, 550, () => p.Message == null, "message closed");
				p.ClickUntil(400, 105, () => Confirm(p) == "1番のデータを読込みます。", "load confirm");
				p.ClickUntil(332, 307, () => p.Message == "ロードが完了しました", "loaded");

				GameEntity ge = p.Entity;
				// These are the values at save time: time 0, mana 10000, tile (5,5) is 9, event 0
				// done and event 2 not. Mode 2 shows the game stayed on the main screen.
				Assert.Equal(0, ge.GameTime);
				Assert.Equal(10000, ge.Mana);
				Assert.Equal(9, ge.Floor.GetFloorPart(5, 5));
				Assert.Equal(6, ge.Floor.GetFloorPart(1, 1));
				Assert.True(ge.IsEventExec(0));
				Assert.False(ge.IsEventExec(2));
				Assert.Equal(2, p.Mode);
			}
		}

		[Fact]
		public void TitleAsksAndReturnsToTheTitle()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Option(2))
			{
				// Button 2 opens its confirm at once, so the test only waits instead of clicking
				// again.
				p.WaitUntil(() => Confirm(p) == "タイトルへ戻ります。", "title confirm");
				p.ClickUntil(462, 307, () => Confirm(p) == "", "いいえ");
				// いいえ closes the menu (sub mode 3rd back to 0) and keeps the main screen.
				Assert.Equal(0, p.Main.GetModeSub3rd());
				Assert.Equal(2, p.Mode);
				p.ClickUntil(50, 182, () => Confirm(p) == "タイトルへ戻ります。", "title confirm again");
				p.ClickUntil(332, 307, () => p.Mode == 1, "title");
			}
		}

		[Fact]
		public void SettingsAreAppliedAndWrittenToGameConf()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Option(3))
			{
				GameEntity ge = p.Entity;
				// Each click sets one setting level, read back from the entity: speed 7, BGM 2, SE
				// 8.
				p.ClickUntil(407, 135, () => ge.GameSpeed == 7, "speed");
				p.ClickUntil(327, 175, () => ge.MusicVolume == 2, "BGM");
				p.ClickUntil(447, 215, () => ge.SeVolume == 8, "SE");
				// The players receive level / 10: BGM 2 gives 0.2, SE 8 gives 0.8.
				Assert.Equal(0.2f, Play.Get<Player>(p.Game, "bgm").GetVolume());
				Assert.Equal(0.8f, Play.Get<Player>(p.Game, "se").GetVolume());

				// 次の起動で読むのと同じ LoadConfig で読み直す
				GameEntity next = new GameEntity();
				new DataUtil(next).LoadConfig();
				Assert.Equal(7, next.GameSpeed);
				Assert.Equal(2, next.MusicVolume);
				Assert.Equal(8, next.SeVolume);
			}
		}

		[Fact]
		public void SaveThenLoadRestoresTheWholeGame()
		{
			// This test needs no window, so it runs in the parent without GameProcess.
			GameEntity ge = MasterData();
			ge.GameTime = 98765;
			ge.Mana = 4321;
			ge.Famous = 17;
			ge.DeadCount = 5;
			ge.ArrivalFloor = 3;
			ge.EventExec(0);
			ge.EventExec(1);
			ge.EventExec(34);

			// 4 階、1 階に巣・罠・宝箱、4 階に出現中のボス
			Floor f = ge.Floor;
			// Four floors in all. The loop adds three more whose first two arguments are 10 + n /
			// 2, that is 10, 11, 11 for n = 1..3, so the floors differ in size.
			f.AddFloor(10, 10, 1, 1, 2);
			for (int n = 1; n < 4; n++)
			{
				f.AddFloor((byte)(10 + n / 2), (byte)(10 + n / 2), 2, 3, (short)(n + 2));
			}
			f.SetFloorPart(5, 1, 1, 0);
			f.SetFloorPart(9, 9, 1, 0);
			f.SetFloorPart(10, 4, 8, 2);
			f.AddRoomNest(ge.GetRoomNest(1), 5, 1);
			RoomNest rn = f.GetRoomNest(0);
			rn.Exp = 777;
			rn.BreedTime = 42;
			rn.GetMonsterData().Lv = 3;
			rn.GetMonsterData().HpMax = 45;
			rn.GetMonsterData().Agi = 12;
			rn.GetMonsterData().Attack = 34;
			rn.GetMonsterData().Deffence = 56;
			// Two monsters are born. The second one gets non-default position, HP, direction and
			// status so that per-monster state is compared.
			rn.IncreaseMonster(0, 3);
			rn.IncreaseMonster(0, 5);
			Monster m = rn.GetMonster(1);
			m.X = 4;
			m.Y = 2;
			m.Hp = 7;
			m.Direction = 2;
			m.MoveCount = 11;
			m.Status = 1;
			m.AbnormalCount = 6;
			f.AddRoomTrap(ge.GetRoomTrap(2), 3, 1);
			f.AddRoomTreasure(ge.GetRoomTreasure(1), 6, 1);
			// The boss goes on the last floor, index 3. Reset and Up then set the current floor
			// that Describe prints as "now".
			f.LastFloor();
			f.AddRoomBoss(ge.GetRoomBoss(2), 4, 4, (short)f.GetCostMax());
			f.GetRoomBoss(0).GetBossData().Lv = 2;
			f.GetRoomBoss(0).GetBossData().HpMax = 789;
			f.GetRoomBoss(0).GetBossData().Agi = 23;
			f.GetRoomBoss(0).GetBossData().Attack = 45;
			f.GetRoomBoss(0).GetBossData().Deffence = 67;
			f.GetRoomBoss(0).Appear();
			f.GetRoomBoss(0).GetBoss().Hp = 9;
			f.Reset();
			f.Up();

			// 2 階を歩く冒険者と休んでいる冒険者
			for (int i = 0; i < 2; i++)
			{
				VenturerJob job = ge.GetVenturerJob(i + 1);
				// Two adventurers with jobs 1 and 2. Each image name is the job image plus "11",
				// and each name is marked as used.
				ge.AddVenturer(ge.GetVenturerName(i), job.ImageName + "11", 3, 1, 2, 40, 10, 12, 0, 0, 99, 11, 9, 360, 250, job);
				ge.UseVenturerName(i);
			}
			Venturer v = ge.GetVenturer(0);
			// The first adventurer enters the dungeon, records a turning point and moves on to the
			// next floor. The second gets status 98, the value SimulationTests expects for a
			// fallen adventurer.
			f.ApproachVenturer(v);
			v.Direction = 1;
			v.X = 3;
			v.AddTurningPoint();
			f.ApproachNextFloor(v);
			v.AddItem(ge.GetItem(ItemOfKind(ge, 1)));
			v.AddItem(ge.GetItem(ItemOfKind(ge, 2)));
			v.AddItem(ge.GetItem(ItemOfKind(ge, 3)));
			v.AddMagic(ge.GetMagic(6));
			v.Hp = 33;
			v.Mp = 4;
			v.Fatigue = 30;
			v.Money = 120;
			v.MoveCount = 8;
			v.AbnormalCount = 2;
			v.FieldView = 3;
			v.TentExp = 15;
			v.AppropriateFloor = 2;
			ge.GetVenturer(1).Status = 98;

			// Slot 7 is loaded into a new entity built from the same master data, so every
			// difference comes from the save file.
			new DataUtil(ge).SaveData(7);
			GameEntity loaded = MasterData();
			new DataUtil(loaded).LoadData(7);

			Assert.Equal(Describe(ge), Describe(loaded));
			// 巣とボスのレベルで上がった能力はセーブしたとおりに戻る
			Monster nest = loaded.Floor.GetRoomNest(0, 0).GetMonsterData();
			RoomBoss lb = loaded.Floor.GetRoomBoss(3, 0);
			Monster boss = lb.GetBossData();
			// Order: nest HpMax, Agi, Attack, Deffence, then the boss's four stats.
			Assert.Equal(new short[] { 45, 12, 34, 56, 789, 23, 45, 67 }, new short[] { nest.HpMax, nest.Agi, nest.Attack, nest.Deffence, boss.HpMax, boss.Agi, boss.Attack, boss.Deffence });
			// 出現中のボスの魔法はボスのデータと同じだけ
			Assert.Equal(5, boss.GetMagicCount());
			Assert.Equal(5, lb.GetBoss().GetMagicCount());

			// セーブの一覧は 32 ビットを超えるマナも読む
			ge.Mana = 123456789012;
			new DataUtil(ge).SaveData(7);
			new DataUtil(loaded).GetSaveList();
			int slot = 0;
			// The list order is not assumed; the loop scans for the entry numbered 7.
			while (loaded.GetSaveDataNumber(slot) != 7)
			{
				slot++;
			}
			Assert.Equal(123456789012, loaded.GetSaveDataMana(slot));
		}
	}
}
