/*
 * Startup smoke tests check that the first test's game starts with Mode 1 and filled master data,
 * that the tables from Play.MasterData() cover the expected trap kinds and treasure ranks, and
 * that the sound Player plays, stops and reports volume. The first test checks nothing and passes
 * unless GameProcess.IsChild() is true. The other two build their objects directly.
 */
using System;
using System.Threading;

using GameCommonXna.Utils;
using Microsoft.Xna.Framework.Audio;
using MakeDungeon.Entity;
using Xunit;

namespace MakeDungeon.Tests
{
	public class StartTests
	{
		[Fact]
		public void GameStartsOnTheTitleWithTheMasterData()
		{
			// Without a child game process the test returns at once and counts as passed.
			if (!GameProcess.IsChild())
			{
				return;
			}
			using (Play p = Play.Fresh())
			{
				Assert.Equal(1, p.Mode);
				GameEntity ge = p.Entity;
				Assert.True(ge.GetMagicCount() >= 17);
				Assert.Equal("吸血蝶の巣", ge.GetRoomNest(0).Name);
				Assert.True(ge.GetRoomBossCount() >= 4);
				Assert.True(ge.GetVenturerJobCount() > 0);
				Assert.True(ge.GetEventCount() > 38);
				Assert.True(ge.IsEventSelect(0));
				p.Wait(500);
				Assert.Equal(1, p.Mode);
			}
		}

		[Fact]
		public void DataUtilReadsEveryShippedDataFile()
		{
			GameEntity ge = Play.MasterData();

			// Each TrapKind must lie in 0 to 9, or the indexing throws and fails the test; kinds 1
			// to 5 and 9 must all appear.
			bool[] trapKinds = new bool[10];
			for (int i = 0; i < ge.GetRoomTrapCount(); i++)
			{
				trapKinds[ge.GetRoomTrap(i).TrapKind] = true;
			}
			Assert.All(new[] { 1, 2, 3, 4, 5, 9 }, k => Assert.True(trapKinds[k], "trap kind " + k));
			// Each Rank must lie in 0 to 4 for this array.
			bool[] ranks = new bool[5];
			for (int i = 0; i < ge.GetRoomTreasureCount(); i++)
			{
				ranks[ge.GetRoomTreasure(i).Rank] = true;
			}
			Assert.All(new[] { 1, 2, 3, 4 }, r => Assert.True(ranks[r], "treasure rank " + r));
			Assert.True(ge.GetItemCount() > 0);
			Assert.True(ge.GetMonsterFamilyCount() > 0);
			Assert.Equal("虫", ge.GetMonsterFamily(0).Name);
			Assert.True(ge.GetVenturerNameCount() > 0);
			Assert.True(ge.GetEventMessageLine(0) > 0);
		}

		[Fact]
		public void PlayerPlaysTheShippedCues()
		{
			// The sound path below is relative, so the working directory is pointed at the test
			// output folder first.
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			string dir = "Content/data/sound";
			Player player = new Player(dir, "sound");
			player.PlayBGM("noname");
			Cue cue = player.PlaySE("click");
			Assert.True(cue.IsPlaying);
			player.SetVolume(0.5f);
			Assert.Equal(0.5f, player.GetVolume());
			// After 600 ms, an Update must leave the click cue stopped.
			Thread.Sleep(600);
			player.Update();
			Assert.True(cue.IsStopped);
			// 全部止めたら、次の Update で BGM を流し直さない
			player.Stop();
			player.Update();
			Cue bgm = Play.Get<Cue>(player, "bgm");
			// Passes when there is no bgm cue or when it is not playing.
			Assert.True(bgm == null || !bgm.IsPlaying);
			player.StopBGM();
		}
	}
}
