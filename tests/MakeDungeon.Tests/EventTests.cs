/*
 * Plays the real game from a new save through Play, clicking until a condition holds so that each
 * step waits for the game to catch up. Checks cover the tutorial chain, time passing with
 * adventurers, mana running out and the trial time limit. They read mana, floor parts, event ids,
 * messages, modes and fields read by name. State a test needs is set inside OnFrame callbacks, and
 * each test does nothing unless GameProcess.IsChild() is true.
 */
using System;

using MakeDungeon.Character;
using MakeDungeon.Controller;
using MakeDungeon.Entity;
using Xunit;

namespace MakeDungeon.Tests
{
	// メイン画面のイベント、時間の進行と冒険者、ゲームオーバーと終わり (本物の GameMain をマウスで操作する)
	public class EventTests
	{
		// メッセージ (エラー) をクリックで消す
		private static void Dismiss(Play p)
		{
			// Clicks at (400, 450) until the message is gone.
			p.ClickUntil(400, 450, () => p.Message == null, "the message");
		}

		// 新しいゲームで説明を省略する (イベント 0 で「はい」、イベント 1 を読む)
		private static void SkipTutorial(Play p)
		{
			p.NewGame();
			// ToCommand reports the events read on the way to command mode, here 0 and 1, and
			// sub-mode 1 then holds 2.
			Assert.Equal(new[] { 0, 1 }, p.ToCommand());
			Assert.Equal(2, p.Main.GetModeSub1st());
		}

		[Fact]
		public void NewGameRunsEvent0AndTheTutorialStepByStep()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				p.NewGame();
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				// Sub-mode 1 is 4 while an event is shown; answering "いいえ" to event 0 starts the
				// tutorial at event 2.
				Assert.Equal(4, cm.GetModeSub1st());
				p.Read(0);
				p.ClickUntil(460, 577, () => p.EventId == 2, "いいえ");
				p.Read(2);

				// 3: 建築 → 通路 (ほかのボタンには指示が出る)
				p.ClickUntil(240, 57, () => p.Message != null, "施設");
				Assert.Equal("「建築」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(145, 57, () => cm.GetModeSub2nd() == 1, "建築");
				p.ClickUntil(42, 142, () => p.Message != null, "壁");
				Assert.Equal("「通路」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(42, 102, () => p.EventId == 4, "通路");
				p.Read(4);

				// 5: 壁のマス (4,4) を掘る
				p.ClickUntil(400, 265, () => p.EventId == 6, "a wall cell");
				// Digging the wall costs 1 mana, taking 10000 to 9999.
				Assert.Equal(1, ge.Floor.GetFloorPart(4, 4));
				Assert.Equal(9999, ge.Mana);
				p.Read(6);

				// 7: 施設 → 召喚 → 吸血蝶の巣
				p.ClickUntil(50, 57, () => p.Message != null, "進行");
				Assert.Equal("「施設」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(240, 57, () => cm.GetModeSub2nd() == 2, "施設");
				p.ClickUntil(50, 142, () => p.Message != null, "罠");
				Assert.Equal("「召喚」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(50, 102, () => cm.GetModeSub3rd() == 1, "召喚");
				p.ClickUntil(300, 177, () => p.Message != null, "大ネズミの巣穴");
				Assert.Equal("「吸血蝶の巣」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(300, 127, () => p.EventId == 8, "吸血蝶の巣");
				p.Read(8);

				// 9: 掘った通路に巣を置く
				p.ClickUntil(400, 265, () => p.EventId == 10, "the corridor");
				Assert.True(ge.Floor.GetRoom(0).IsNest());
				// The nest costs 100 more, taking 9999 to 9899.
				Assert.Equal(9899, ge.Mana);
				p.Read(10);
				p.Read(11);

				// 12: 進行でモンスターが生まれるまで時間が進む
				p.ClickUntil(145, 57, () => p.Message != null, "建築");
				Assert.Equal("「進行」を選択してください。", p.Message);
				Dismiss(p);
				p.ClickUntil(50, 57, () => cm.GetModeSub2nd() == 9, "進行");
				p.WaitUntil(() => p.EventId == 13, "a monster is born");
				Assert.Equal(1, ge.Floor.GetRoomNest(0).GetMonsterCount());
				// Breeding the first monster takes 8 mana, taking 9899 to 9891.
				Assert.Equal(9891, ge.Mana);
				p.Read(13);

				// 14: 練習の跡を戻してコマンドへ
				p.Read(14);
				// Event 14 undoes the practice: time 0, mana 10000, no rooms, and (4, 4) back to
				// wall 9.
				Assert.Equal(2, cm.GetModeSub1st());
				Assert.Equal(0, ge.GameTime);
				Assert.Equal(10000, ge.Mana);
				Assert.Equal(0, ge.Floor.GetRoomCount());
				Assert.Equal(9, ge.Floor.GetFloorPart(4, 4));
				Assert.True(ge.IsEventExec(14));
			}
		}

		[Fact]
		public void ProceedPassesTimeAndAdventurersComeFightAndLeave()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				SkipTutorial(p);
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				// 掘った地下1階に巣が二つ、評判 1 (状態として置く)
				p.OnFrame(() =>
				{
					for (int y = 0; y < 8; y++)
					{
						for (int x = 0; x < 8; x++)
						{
							if (ge.Floor.GetFloorPart(x, y) == 9)
							{
								ge.Floor.SetFloorPart(x, y, 1);
							}
						}
					}
					ge.Floor.AddRoomNest(ge.GetRoomNest(0), 5, 5);
					ge.Floor.AddRoomNest(ge.GetRoomNest(1), 3, 6);
					ge.Famous = 1;
					ge.GameSpeed = 10;
					ge.GameTime = 1440 - 200;
				});
				long mana = ge.Mana;
				p.ClickUntil(50, 57, () => cm.GetModeSub1st() == 1, "進行");
				long t = ge.GameTime;
				p.Wait(300);
				Assert.True(ge.GameTime > t);

				// 0:00 に冒険者がデータの名前と職業で来て、ダンジョンに入る
				p.WaitUntil(() => ge.GetVenturerCount() > 0, "an adventurer");
				Venturer v = ge.GetVenturer(0);
				int name = Play.NameIndex(ge, v);
				// The name must be one the data marks as in use, and the image name is the job
				// image, then the name's kind, then "1".
				Assert.True(name >= 0 && ge.IsUseVenturerName(name));
				Assert.Equal(v.Job.ImageName + ge.GetVenturerKind(name) + "1", v.ImageName);
				Assert.True(v.Job.Id < 4);

				// 巣がマナを使ってモンスターを生み、冒険者は戦って、帰るか倒れる
				p.WaitUntil(() => ge.Mana < mana, "monsters bred");
				// Lost HP, tent experience or any death counts as a fight; these waits allow 30000
				// instead of the default.
				p.WaitUntil(() => v.Hp < v.HpMax || v.TentExp > 0 || ge.DeadCount > 0, "a fight", 30000);
				p.WaitUntil(() => v.Status == 98, "the adventurer leaves", 30000);

				// 冒険者とモンスターのリストを開いて閉じる
				p.ClickUntil(620, 17, () => Play.Get<bool>(cm, "dispVenturer"), "冒険者リスト");
				p.ClickUntil(735, 17, () => Play.Get<bool>(cm, "dispMonster"), "モンスターリスト");
				p.Wait(300);
				p.ClickUntil(620, 17, () => !Play.Get<bool>(cm, "dispVenturer"), "冒険者リスト");
				p.ClickUntil(735, 17, () => !Play.Get<bool>(cm, "dispMonster"), "モンスターリスト");

				// 右クリックでコマンドに戻ると時間が止まる
				p.ClickUntil(400, 450, () => cm.GetModeSub1st() == 2, "right click", 3);
				t = ge.GameTime;
				p.Wait(300);
				Assert.Equal(t, ge.GameTime);
			}
		}

		[Fact]
		public void ManaBelowZeroIsGameOverAndTheSixthMonthEndsTheGame()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				SkipTutorial(p);
				ControlMain cm = p.Main;
				GameEntity ge = p.Entity;
				p.ClickUntil(50, 57, () => cm.GetModeSub1st() == 1, "進行");
				// Setting mana to −1 inside a frame brings up the out-of-mana message, and time
				// stops with it.
				p.OnFrame(() => ge.Mana = -1);
				p.WaitUntil(() => p.Message != null, "the message");
				Assert.Equal("マナが尽きました。", p.Message);
				long t = ge.GameTime;
				p.Wait(300);
				Assert.Equal(t, ge.GameTime);

				// クリックで GAME OVER (BGM dead) が浮かび、浮かぶ間のクリックは効かない
				p.ClickUntil(400, 300, () => cm.GetModeSub1st() == 3, "the message");
				// The BGM cue is read by name from the game's bgm object, which is itself read by
				// name.
				Microsoft.Xna.Framework.Audio.Cue bgm = Play.Get<Microsoft.Xna.Framework.Audio.Cue>(Play.Get<object>(p.Game, "bgm"), "bgm");
				Assert.Equal("dead", bgm.Name);
				// A click during the fade-in leaves the game in mode 2; only after timeCount
				// reaches 255 does a click return to mode 1.
				p.Click(400, 300);
				Assert.Equal(2, p.Mode);
				p.WaitUntil(() => Play.Get<int>(cm, "timeCount") >= 255, "GAME OVER faded in");
				p.ClickUntil(400, 300, () => p.Mode == 1, "GAME OVER");

				// 六か月を過ぎるとメッセージが出て、クリックでタイトルへ
				SkipTutorial(p);
				p.OnFrame(() =>
				{
					ge.GameSpeed = 1;
					// From 262700 at speed 1, the clock stops at 262801, 101 steps later and in
					// month 7, where the trial message shows.
					ge.GameTime = 262700;
				});
				p.ClickUntil(50, 57, () => p.Message != null, "進行");
				Assert.Equal("以降は製品版でお楽しみください。", p.Message);
				Assert.Equal(262801, ge.GameTime);
				Assert.Equal(7, ge.GetMonth());
				p.ClickUntil(400, 300, () => p.Mode == 1, "the message");
			}
		}
	}
}
