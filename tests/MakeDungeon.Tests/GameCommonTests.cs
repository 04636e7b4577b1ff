/*
 * Unit tests of GameCommon helpers that need no running game, so none of them checks
 * GameProcess.IsChild(). They cover menu wrapping and sorting, button records, writing and reading
 * a file, and the spread of random numbers.
 */
using System;
using System.Collections;
using System.IO;

using GameCommon.Base;
using GameCommon.Entity;
using GameCommon.Utils;
using Xunit;

namespace MakeDungeon.Tests
{
	public class GameCommonTests
	{
		[Fact]
		public void MenuWrapsEnablesAndSorts()
		{
			Menu menu = new Menu(0, 0, 100, 20);
			menu.AddMenu(3, "c");
			menu.AddMenu(1, "a");
			menu.AddMenu(2, "b");

			// Prev from index 0 wraps to the last entry, which IsEnd reports; Next wraps back to
			// 0.
			menu.Prev();
			Assert.Equal(2, menu.GetIndex());
			Assert.True(menu.IsEnd());
			menu.Next();
			Assert.Equal(0, menu.GetIndex());
			Assert.False(menu.IsEnd());

			menu.Disable(1);
			Assert.False(menu.IsEnabled(1));
			Assert.True(menu.IsEnabled());

			// Sorting by id carries the disabled flag with its entry: "a" moves to index 0 and is
			// still disabled.
			menu.Sort();
			Assert.Equal(new[] { 1, 2, 3 }, new[] { menu.GetMenuId(0), menu.GetMenuId(1), menu.GetMenuId(2) });
			Assert.Equal("a", menu.GetMenuName(0));
			Assert.False(menu.IsEnabled(0));
		}

		[Fact]
		public void ButtonListHoldsIdLabelAndPosition()
		{
			ButtonList bl = new ButtonList(65, 35);
			bl.SetButton(1, "はい", 300, 300);
			bl.SetButton(2, "いいえ", 430, 310);

			Assert.Equal(2, bl.GetCount());
			Assert.Equal(2, bl.GetId(1));
			Assert.Equal("いいえ", bl.GetMessage(1));
			Assert.Equal(430, bl.GetX(1));
			Assert.Equal(310, bl.GetY(1));
			Assert.Equal(65, bl.GetWidth(1));
			Assert.Equal(35, bl.Height);
		}

		[Fact]
		public void IOUtilsWritesLinesIntoANewFolderAndReadsThemBack()
		{
			// A fresh temp folder that does not yet exist, so WriteFile must create both it and
			// the save folder inside it.
			string dir = Path.Combine(Path.GetTempPath(), "md-io-" + Guid.NewGuid().ToString("N"));
			string file = Path.Combine(dir, "save", "save.0");
			IOUtils iou = new IOUtils();
			ArrayList al = new ArrayList();
			al.Add("183abc");
			al.Add("ダンつく");

			iou.WriteFile(file, al);

			Assert.Equal(al, iou.GetLineString(file));
			Assert.Equal("183abc", iou.GetFirstLineString(file));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void RandomNumbersAreNonNegativeAndSpread()
		{
			// 1600 draws over 16 buckets expect 100 per bucket; 50 to 150 is the allowed spread.
			int[] buckets = new int[16];
			for (int i = 0; i < 1600; i++)
			{
				int n = RandomUtil.GetRandomNumber(i);
				Assert.True(n >= 0);
				buckets[n % 16]++;
			}
			Assert.All(buckets, b => Assert.InRange(b, 50, 150));
		}
	}
}
