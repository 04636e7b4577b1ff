/*
 * Drives the command-mode screens of the running game through Play by tapping fixed screen
 * coordinates. Each tap's effect is then checked on the floor map, rooms, mana, messages and
 * ControlMain fields read by name through Play.Get. Map cells are hit through Cell, which turns
 * cell coordinates into the isometric screen position of their centre using the current zoom and
 * map origin. Some state is set directly on Floor and GameEntity to reach a case quickly, and each
 * test does nothing unless GameProcess.IsChild() is true.
 */
using GameCommonXna.Entity.Controller;
using MakeDungeon.Const;
using MakeDungeon.Controller;
using MakeDungeon.Entity;
using Xunit;

namespace MakeDungeon.Tests
{
	// コマンドモード: 階の表示、建築、施設、情報 (マウスで操作する)
	public class CommandTests
	{
		// マップのマス (x, y) の中央を押す
		private static void Cell(Play p, int x, int y, int button = 1)
		{
			// Screen x moves by the cell size for each step of x − y, and screen y by half that
			// for each step of x + y plus half a row. With size 20, cell (3, 1) lands 40 right of
			// and 50 below the map origin.
			ControlMain m = p.Main;
			int s = Play.Get<int>(m, "mSize");
			p.Tap(Play.Get<int>(m, "mapStartX") + s * (x - y), Play.Get<int>(m, "mapStartY") + s / 2 * (x + y + 1), button);
		}

		// 巣の設置に要る 4 割の通路 (3〜6 行目)
		private static void Dig(Floor f)
		{
			// Ten cells per row across four rows gives forty cells, so the floor is taken to be
			// ten wide.
			for (int y = 3; y <= 6; y++)
			{
				for (int x = 0; x < 10; x++)
				{
					f.SetFloorPart(x, y, 1);
				}
			}
		}

		[Fact]
		public void FloorButtonsZoomAndDragChangeTheView()
		{
			// Outside the child process the test passes without doing anything; the same guard
			// opens every test here.
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.AtCommand())
			{
				Floor f = p.Entity.Floor;
				ControlMain m = p.Main;
				// Two more floors give the floor buttons three floors to move between.
				f.AddFloor(10, 10, 1, 1, 3);
				f.AddFloor(10, 10, 1, 1, 4);
				// 下階, 最下階, 5階上, 5階下, 上階, 最上階
				int[,] steps = { { 476, 2 }, { 612, 3 }, { 340, 1 }, { 544, 3 }, { 408, 2 }, { 272, 1 } };
				// Each pair is a button's x on the row at y 581 and the floor number expected
				// after the tap; from floor 1, the five-floor jumps clamp at floor 1 and floor 3.
				for (int i = 0; i < steps.GetLength(0); i++)
				{
					p.Tap(steps[i, 0], 581);
					Assert.Equal(steps[i, 1], f.GetFloorNumber());
				}

				// 拡大は 30 まで、縮小は 10 まで、2 ずつ
				p.Tap(693, 581);
				Assert.Equal(30, Play.Get<int>(m, "mSize"));
				p.Tap(761, 581);
				Assert.Equal(28, Play.Get<int>(m, "mSize"));
				// Forcing the minimum shows that zooming out stops there.
				Play.Set(m, "mSize", 10);
				p.Tap(761, 581);
				Assert.Equal(10, Play.Get<int>(m, "mSize"));

				// A drag by (−100, −60) moves the map origin, and the asserted origin is the
				// result.
				p.Drag(300, 450, 200, 390);
				Assert.Equal(300, Play.Get<int>(m, "mapStartX"));
				Assert.Equal(70, Play.Get<int>(m, "mapStartY"));
			}
		}

		[Fact]
		public void BuildChangesTheClickedCellAndAddsFloorsUpToTheTrialCap()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.AtCommand())
			{
				GameEntity ge = p.Entity;
				Floor f = ge.Floor;
				// Opens the build menu and picks the corridor. Digging (3, 1) costs 1 of the
				// starting 10000 mana, and the wall tool then turns the cell back into wall part
				// 9.
				p.Tap(145, 57);
				p.Tap(42, 102);
				Cell(p, 3, 1);
				Assert.Equal(1, f.GetFloorPart(3, 1));
				Assert.Equal(9999, ge.Mana);
				p.Tap(42, 142);
				Cell(p, 3, 1);
				Assert.Equal(9, f.GetFloorPart(3, 1));

				// 扉は上下が通路で左右が壁のマスにだけ
				f.SetFloorPart(5, 4, 1);
				f.SetFloorPart(5, 6, 1);
				p.Tap(42, 182);
				Cell(p, 7, 7);
				Assert.Equal("そこには設置できません", p.Message);
				p.Tap(400, 400);
				Cell(p, 5, 5);
				Assert.Equal(8, f.GetFloorPart(5, 5));

				// 下り階段: 施設のない最下階には置けず、あれば階を足す (500 × 階数 + 1 と階段のマスの 1)
				p.Tap(42, 222);
				Cell(p, 5, 4);
				Assert.Equal("施設が設置されていません", p.Message);
				p.Tap(400, 400);
				// A nest on this floor gives the lowest floor a facility, so the down stair is
				// allowed.
				f.AddRoomNest(ge.GetRoomNest(0), 5, 6);
				long mana = ge.Mana;
				Cell(p, 5, 4);
				Assert.Equal(2, f.GetCount());
				Assert.Equal(7, f.GetFloorPart(5, 4));
				// The third argument picks the floor by index: the new floor 1 gets an up stair
				// (6) under the down stair (7).
				Assert.Equal(6, f.GetFloorPart(5, 4, 1));
				// With two floors the cost is 500 × 2 + 1 + 1 = 1002.
				Assert.Equal(mana - 1002, ge.Mana);
				Assert.Equal(1, ge.Famous);

				// 上り階段は上の階の同じマスを下り階段にする
				f.Up();
				p.Tap(42, 262);
				Cell(p, 7, 7);
				Assert.Equal(6, f.GetFloorPart(7, 7));
				Assert.Equal(7, f.GetFloorPart(7, 7, 0));

				// A third floor gets a nest. Another down stair would add a fourth floor, which
				// the trial refuses, so the count stays 3.
				f.AddFloor(10, 10, 1, 1, 4);
				f.LastFloor();
				f.AddRoomNest(ge.GetRoomNest(0), 1, 2);
				p.Tap(42, 222);
				Cell(p, 5, 5);
				Assert.Equal("体験版では、これ以上設置出来ません", p.Message);
				Assert.Equal(3, f.GetCount());

				// 下の端の中ほどの上り階段は、左だけが開いていれば左開きの枠 (4 枚目) で描く
				ImageControl images = Play.Get<ImageControl>(p.Game, "imgCtrl");
				Assert.False(images.IsExist("stairu14"));
				f.SetFloorPart(4, 9, 1);
				f.SetFloorPart(5, 9, 6);
				p.WaitUntil(() => images.IsExist("stairu14"), "left-open stair frame", 2000);
			}
		}

		[Fact]
		public void FacilitiesPlaceNestTrapTreasureAndBossAndDeleteARoom()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.AtCommand())
			{
				GameEntity ge = p.Entity;
				Floor f = ge.Floor;
				ControlMain m = p.Main;
				Dig(f);
				// Facilities, then summon; the pager's back button closes the list without placing
				// anything.
				p.Tap(240, 57);
				p.Tap(50, 102);
				// 召喚の一覧はページ送りの「戻る」で閉じる
				p.Tap(720, 527);
				Assert.True(m.IsDefaultModeSub3rd());
				p.Tap(50, 102);
				// The first nest costs 100 mana and the first trap 50, so 10000 becomes 9900 and
				// then 9850.
				p.Tap(300, 127);
				Cell(p, 5, 4);
				Assert.True(f.GetRoom(0).IsNest());
				Assert.Equal(9900, ge.Mana);
				p.Tap(50, 142);
				p.Tap(300, 115);
				Cell(p, 6, 4);
				Assert.True(f.GetRoom(1).IsTrap());
				Assert.Equal(9850, ge.Mana);
				// The fifth facility button removes the trap at (6, 4), leaving only the nest; the
				// right click (button 3) backs out.
				p.Tap(50, 222);
				Cell(p, 6, 4);
				Assert.Equal(1, f.GetRoomCount());
				p.Tap(400, 400, 3);

				// 宝箱は宝箱の一覧から選ぶ: 四つの下 (罠なら五つ目) は何も選ばない
				p.Tap(50, 182);
				// List entries sit 50 pixels apart from y 115, so y 315 is just past the fourth
				// entry and selects nothing. The first treasure then costs 100, taking 9850 to
				// 9750.
				p.Tap(300, 315);
				Assert.True(m.IsDefaultModeSub4th());
				p.Tap(300, 115);
				Cell(p, 6, 4);
				Assert.True(f.GetRoom(1).IsTreasure());
				Assert.Equal(9750, ge.Mana);

				// ボスは 4 の倍数の階に
				p.Tap(400, 400, 3);
				p.Tap(400, 400, 3);
				for (int n = 2; n <= 4; n++)
				{
					// Floors 2 to 4 are added so that a fourth floor exists for the boss.
					f.AddFloor(10, 10, 1, 1, (short)(n + 1));
				}

				// 落とし穴は下の階の下り階段の上には置けない (階段を通路にしない)
				int pit = 0;
				// Scans the trap data for the pit, so its list entry can be tapped at 115 + 50 ×
				// index.
				while (ge.GetRoomTrap(pit).TrapKind != MainConst.TRAP_PIT)
				{
					pit++;
				}
				f.Up();
				// The fourth argument is a floor index: (7, 4) is corridor on index 1 and a down
				// stair on index 2, and the refused pit leaves that stair in place.
				f.SetFloorPart(7, 4, 1, 1);
				f.SetFloorPart(7, 4, 7, 2);
				p.Tap(240, 57);
				p.Tap(50, 142);
				p.Tap(300, 115 + pit * 50);
				Cell(p, 7, 4);
				Assert.Equal("配置出来ません。", p.Message);
				Assert.Equal(7, f.GetFloorPart(7, 4, 2));
				p.Tap(400, 400);
				p.Tap(400, 400, 3);
				p.Tap(400, 400, 3);

				f.LastFloor();
				ge.EventExec(34);
				Dig(f);
				// The boss placed below costs 10000, leaving 10000 of the 20000 set here.
				ge.Mana = 20000;
				p.Tap(240, 57);
				p.Tap(50, 222);
				p.Tap(300, 127);
				Cell(p, 6, 5);
				Assert.True(f.GetRoom(0).IsBoss());
				Assert.Equal(10000, ge.Mana);
				p.Wait(300);

				// ボスの能力はデータに階の割合を一度掛けたもの (16 階は体力 350 %)、20 階はそれより高い
				for (int n = 5; n <= 20; n++)
				{
					f.AddFloor(10, 10, 1, 1, (short)(n + 1));
				}
				f.LastFloor();
				f.AddRoomBoss(ge.GetRoomBoss(4), 9, 2, 0);
				for (int n = 0; n < 4; n++)
				{
					f.Down();
				}
				f.AddRoomBoss(ge.GetRoomBoss(4), 9, 2, 0);
				Assert.Equal(ge.GetRoomBoss(4).GetBossData().Hp * 350 / 100, f.GetRoomBoss(15, 0).GetBossData().Hp);
				Assert.True(f.GetRoomBoss(19, 0).GetBossData().Hp > f.GetRoomBoss(15, 0).GetBossData().Hp);
			}
		}

		[Fact]
		public void PlacementsAreRefusedWithoutManaOverTheCostAndOnTheTwentiethFloor()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.AtCommand())
			{
				GameEntity ge = p.Entity;
				Floor f = ge.Floor;
				ControlMain m = p.Main;
				Dig(f);
				// 50 mana cannot pay for a nest, so the error appears and no nest is chosen:
				// sub-mode 4 stays at its default.
				ge.Mana = 50;
				p.Tap(240, 57);
				p.Tap(50, 102);
				p.Tap(300, 127);
				Assert.Equal("マナが不足しています。", p.Message);
				Assert.True(m.IsDefaultModeSub4th());
				p.Tap(400, 400);

				ge.Mana = 10000;
				// Two nests placed directly use up the floor's cost, so the trap is refused before
				// it can be chosen.
				f.AddRoomNest(ge.GetRoomNest(0), 5, 4);
				f.AddRoomNest(ge.GetRoomNest(0), 6, 4);
				p.Tap(50, 142);
				p.Tap(300, 115);
				Assert.Equal("コストを超えています。", p.Message);
				Assert.True(m.IsDefaultModeSub4th());
				p.Tap(400, 400);
				p.Tap(400, 400, 3);
				p.Tap(400, 400, 3);

				// Nineteen more floors make twenty. On the last floor the facility menu itself is
				// refused, and sub-mode 2 stays at its default.
				for (int n = 2; n <= 20; n++)
				{
					f.AddFloor(10, 10, 1, 1, 3);
				}
				f.LastFloor();
				p.Tap(240, 57);
				Assert.Equal("この階には設置できません。", p.Message);
				Assert.True(m.IsDefaultModeSub2nd());
			}
		}

		[Fact]
		public void InformationShowsEachFloorAndPagesTheAdventurers()
		{
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.AtCommand())
			{
				GameEntity ge = p.Entity;
				Floor f = ge.Floor;
				ControlMain m = p.Main;
				// Information, then the adventurer list. With no adventurers, >> leaves page 0,
				// and the back button at (722, 527) closes the list.
				p.Tap(335, 57);
				p.Tap(50, 142);
				// 空のリストで >> を押しても最初のページのまま
				p.Tap(652, 527);
				Assert.Equal(0, Play.Get<int>(m, "bPage"));
				p.Tap(722, 527);
				Assert.True(m.IsDefaultModeSub3rd());

				f.AddRoomNest(ge.GetRoomNest(0), 1, 2);
				f.AddRoomTrap(ge.GetRoomTrap(0), 2, 1);
				f.AddRoomTreasure(ge.GetRoomTreasure(0), 2, 2);
				for (int n = 2; n <= 4; n++)
				{
					f.AddFloor(10, 10, 1, 1, 3);
				}
				f.LastFloor();
				f.AddRoomBoss(ge.GetRoomBoss(0), 5, 5, 3);
				f.Reset();
				for (int i = 0; i < 9; i++)
				{
					// Nine adventurers are built from the same data, and only the first is put
					// into the dungeon, on floor 0.
					ge.AddVenturer("v" + i, "ven_f11", 1, 1, 1, 30, 0, 30, 2, 1, 99, 10, 6, 360, 0, ge.GetVenturerJob(0));
				}
				f.AddVenturer(ge.GetVenturer(0), 0);

				// 階の情報: 上階, 下階 … のボタンで見る階を変える
				p.Tap(50, 102);
				Assert.Equal(0, Play.Get<byte>(m, "infoFloor"));
				// Each pair is a button's y at x 54 and the floor shown after tapping it. From 0
				// the run is 1, 3, 2, 0, 3, 0, and the button at y 278 closes the view.
				int[,] floors = { { 188, 1 }, { 248, 3 }, { 158, 2 }, { 128, 0 }, { 218, 3 }, { 98, 0 } };
				for (int i = 0; i < floors.GetLength(0); i++)
				{
					p.Tap(54, floors[i, 0]);
					Assert.Equal(floors[i, 1], Play.Get<byte>(m, "infoFloor"));
				}
				p.Tap(54, 278);
				Assert.True(m.IsDefaultModeSub3rd());

				// 冒険者 9 人は 2 ページ: >, >, <<, >>, <
				p.Tap(50, 142);
				// Each pair is a pager button's x on y 527 and the expected page; the second >
				// stays on page 1 because it is the last page.
				int[,] pages = { { 602, 1 }, { 602, 1 }, { 502, 0 }, { 652, 1 }, { 552, 0 } };
				for (int i = 0; i < pages.GetLength(0); i++)
				{
					p.Tap(pages[i, 0], 527);
					Assert.Equal(pages[i, 1], Play.Get<int>(m, "bPage"));
				}
				p.Tap(722, 527);
				Assert.True(m.IsDefaultModeSub3rd());
			}
		}
	}
}
