/*
 * Title screen tests drive a fresh game through Play with clicks at fixed screen coordinates, then
 * check both the title's sub-modes and the GameEntity state. Helpers read the title's errMsg and
 * confirmMsg values through Play.Get and wrap the load-list and slot clicks. Each test returns at
 * once, counting as passed, unless GameProcess.IsChild() is true.
 */
using System.Collections;

using MakeDungeon.Entity;
using Xunit;

namespace MakeDungeon.Tests
{
	// タイトル画面: New Game と、スロットからのロード
	public class TitleTests
	{
		private static string ErrMsg(Play p)
		{
			return Play.Get<string>(p.Title, "errMsg");
		}

		private static ArrayList ConfirmMsg(Play p)
		{
			return Play.Get<ArrayList>(p.Title, "confirmMsg");
		}

		private static void ClickLoad(Play p)
		{
			// The later tests treat sub-mode 2nd value 2 as the open load list.
			p.ClickUntil(400, 502, () => p.Title.GetModeSub2nd() == 2, "load list");
		}

		// セーブ一覧の n 番目 (0 から) の行
		private static void ClickSlot(Play p, int n, System.Func<bool> done)
		{
			// Rows are 45 pixels apart from y 50, so n = 2 clicks y 140 (slot 3) and n = 4 clicks
			// y 230 (slot 5).
			p.ClickUntil(400, 50 + n * 45, done, "slot " + (n + 1));
		}

		[Fact]
		public void NewGameStartsAFreshGameWithEventZero()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				// タイトルで待つ間に前のゲームが残っていても、New Game は作り直す
				GameEntity ge = p.Entity;
				// These values differ from the New Game results checked below, so each assert
				// proves a reset.
				ge.Mana = 5;
				ge.GameTime = 999;
				ge.Floor.SetFloorPart(4, 4, 1);

				p.ClickUntil(400, 462, () => p.Mode == 2, "main screen");
				Assert.Equal(10000, ge.Mana);
				Assert.Equal(0, ge.GameTime);
				Assert.Equal(1, ge.Floor.GetCount());
				Assert.Equal(10, ge.Floor.GetFloorMaxX(0));
				Assert.Equal(10, ge.Floor.GetFloorMaxY(0));
				Assert.Equal(6, ge.Floor.GetFloorPart(1, 1, 0));
				Assert.Equal(1, ge.Floor.GetFloorPart(2, 2, 0));
				// Cell (4, 4) reads 9, not the 1 set above, so the old cell did not survive.
				Assert.Equal(9, ge.Floor.GetFloorPart(4, 4, 0));
				p.WaitUntil(() => p.Main.GetModeSub1st() == 4 && Play.Get<int>(p.Main, "eId") == 0, "event 0");
			}
		}

		[Fact]
		public void LoadOfASavedSlotRestoresItAndEntersTheMainScreen()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				// ゲーム自身の SaveData で 3 番にセーブ: 2 フロア、掘ったセル、巣とモンスター
				GameEntity ge = p.Entity;
				// Starts from clean game data, builds a two-floor state, saves it to index 2, then
				// clears it again.
				p.Game.InitGameData();
				ge.Mana = 4321;
				// This is 3005, checked again after the load.
				ge.GameTime = 2 * 1440 + 125;
				ge.EventExec(0);
				ge.Floor.SetFloorPart(4, 4, 1);
				ge.Floor.AddRoomNest(ge.GetRoomNest(0), 2, 2);
				ge.Floor.GetRoomNest(0).IncreaseMonster(1, 3);
				ge.Floor.AddFloor(10, 10, 5, 5, 3);
				ge.Floor.SetFloorPart(7, 3, 1, 1);
				p.Game.SaveData(2);
				p.Game.InitGameData();
				// Mana 1 marks "nothing loaded": it must still be 1 after いいえ.
				ge.Mana = 1;

				ClickLoad(p);
				Assert.Equal(1, ge.GetSaveDataCount());
				Assert.Equal(2, ge.GetSaveDataNumber(0));
				Assert.Equal(4321, ge.GetSaveDataMana(0));
				Assert.Equal(2, ge.GetSaveDataFloorCount(0));

				// いいえ: 一覧に戻り、何も読まない
				ClickSlot(p, 2, () => ConfirmMsg(p).Count == 2);
				Assert.Equal("3番のデータを読込みます。", ConfirmMsg(p)[0]);
				// The confirm buttons sit on y 317: いいえ at x 460 and はい at x 330.
				p.ClickUntil(460, 317, () => ConfirmMsg(p).Count == 0, "いいえ");
				Assert.True(p.Title.IsDefaultModeSub3rd());
				Assert.Equal(1, ge.Mana);

				// はい: 読み込んで、ロードが完了しました、次のクリックでメイン画面
				ClickSlot(p, 2, () => ConfirmMsg(p).Count == 2);
				p.ClickUntil(330, 317, () => ErrMsg(p) != null, "はい");
				Assert.Equal("ロードが完了しました", ErrMsg(p));
				// After loading, the game stays in Mode 1 until one more click.
				Assert.Equal(1, p.Mode);
				Assert.Equal(4321, ge.Mana);
				Assert.Equal(2 * 1440 + 125, ge.GameTime);
				Assert.Equal(2, ge.Floor.GetCount());
				Assert.Equal(1, ge.Floor.GetFloorPart(4, 4, 0));
				Assert.Equal(1, ge.Floor.GetFloorPart(7, 3, 1));
				Assert.Equal(1, ge.Floor.GetRoomNest(0, 0).GetMonsterCount());

				p.ClickUntil(600, 560, () => p.Mode == 2, "main screen");
				// Event 0 ran before the save, so the main screen reaches sub-mode 1st value 2 and
				// not the event.
				p.WaitUntil(() => p.Main.GetModeSub1st() == 2, "command mode (event 0 already done)");
				Assert.Equal(4321, ge.Mana);
			}
		}

		[Fact]
		public void AnEmptySlotLoadsNothingAndRightClickOrBackReturnsToTheTitle()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				// 777 shows later that the empty slot changed nothing.
				p.Entity.Mana = 777;
				ClickLoad(p);
				Assert.Equal(0, p.Entity.GetSaveDataCount());

				// An empty slot gives an error message, never a confirm prompt.
				ClickSlot(p, 4, () => ErrMsg(p) != null);
				Assert.Equal("セーブデータがありません", ErrMsg(p));
				Assert.Empty(ConfirmMsg(p));
				p.ClickUntil(400, 560, () => ErrMsg(p) == null, "message closed");
				Assert.Equal(2, p.Title.GetModeSub2nd());
				Assert.Equal(1, p.Mode);
				Assert.Equal(777, p.Entity.Mana);

				// Leaves the list in two ways: this ClickUntil call with a trailing 3, then the 戻る
				// button.
				p.ClickUntil(400, 300, () => p.Title.GetModeSub2nd() == 0, "right click back", 3);
				ClickLoad(p);
				p.ClickUntil(629, 517, () => p.Title.GetModeSub2nd() == 0, "戻る");
				Assert.Equal(1, p.Mode);
			}
		}
	}
}
