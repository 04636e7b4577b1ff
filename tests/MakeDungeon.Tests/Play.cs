using System;
using System.IO;
using System.Reflection;

using GameCommonXna.Base;
using GameCommonXna.Controller;
using MakeDungeon;
using MakeDungeon.Controller;
using MakeDungeon.Entity;

namespace MakeDungeon.Tests
{
	// テスト用: 本物の GameMain をタイトル画面から動かし、状態を読む
	public class Play : GameRunner<GameMain>
	{
		public Play() : base(() => new GameMain(false))
		{
			WaitUntil(() => Title != null && Title.IsSelectedModeSub1st() && Get<object>(Title, "bl") != null, "title screen");
			Wait(300);
		}

		// 前のテストのセーブを消してから始める
		public static Play Fresh()
		{
			string save = Path.Combine(AppContext.BaseDirectory, "save");
			if (Directory.Exists(save))
			{
				Directory.Delete(save, true);
			}
			return new Play();
		}

		public GameEntity Entity
		{
			get { return Get<GameEntity>(Game, "ge"); }
		}

		public ControlTitle Title
		{
			get { return (ControlTitle)Control(1); }
		}

		public ControlMain Main
		{
			get { return (ControlMain)Control(2); }
		}

		public byte Mode
		{
			get { return Game.GetModeMain(); }
		}

		private AbstractControlEx Control(int mode)
		{
			System.Collections.ArrayList controls = Get<System.Collections.ArrayList>(Game, "controls");
			return controls == null || controls.Count < mode ? null : (AbstractControlEx)controls[mode - 1];
		}

		// 非公開のフィールドを基底クラスまでたどって読む
		public static T Get<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					return (T)f.GetValue(o);
				}
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static void Set(object o, string name, object value)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					f.SetValue(o, value);
					return;
				}
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		// タイトルの New Game を押してメイン画面に入る
		public void NewGame()
		{
			Click(400, 462);
			WaitUntil(() => Mode == 2, "main screen");
			Wait(300);
		}

		// 負荷で 1 フレームが押下より長引くと押下と解放が同じフレームに入り、クリックが消える。
		// 反応 (done) がなければ押し直す
		public void ClickUntil(int x, int y, Func<bool> done, string what, int button = 1)
		{
			for (int n = 0; n < 3 && !done(); n++)
			{
				Click(x, y, button);
				try
				{
					WaitUntil(done, what, 3000);
				}
				catch (TimeoutException)
				{
				}
			}
			WaitUntil(done, what, 1000);
		}

		// イベント 0 の選択で「はい」(説明を省略) を押し続け、コマンド待ちになるまで進める
		public void SkipTutorial()
		{
			for (int i = 0; i < 60 && Main.GetModeSub1st() != 2; i++)
			{
				Click(330, 577);
			}
			WaitUntil(() => Main.GetModeSub1st() == 2, "command mode");
		}
	}
}
