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

		// ゲームのスレッドで、フレームの Update の後に実行する (状態を変えるため)
		public void OnFrame(Action action)
		{
			if (frames == null)
			{
				frames = new FrameActions(Game);
				Game.Components.Add(frames);
			}
			Exception error = null;
			System.Threading.ManualResetEventSlim done = new System.Threading.ManualResetEventSlim();
			frames.Queue.Enqueue(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					error = e;
				}
				done.Set();
			});
			WaitUntil(() => done.IsSet, "a frame");
			if (error != null)
			{
				throw new Exception("frame action failed", error);
			}
		}

		private FrameActions frames;

		private class FrameActions : Microsoft.Xna.Framework.GameComponent
		{
			public System.Collections.Concurrent.ConcurrentQueue<Action> Queue = new System.Collections.Concurrent.ConcurrentQueue<Action>();

			public FrameActions(Microsoft.Xna.Framework.Game game) : base(game)
			{
			}

			public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
			{
				Action a;
				while (Queue.TryDequeue(out a))
				{
					a();
				}
			}
		}

		// 非公開のメソッドを呼ぶ (名前と引数の数で選ぶ)
		public static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == args.Length)
					{
						try
						{
							return m.Invoke(o, args);
						}
						catch (TargetInvocationException e)
						{
							throw e.InnerException;
						}
					}
				}
			}
			throw new MissingMethodException(o.GetType().Name, name);
		}

		// クリックして条件を待つ。取りこぼされたら押し直す
		public void ClickUntil(int x, int y, Func<bool> condition, string what, int button = 1)
		{
			for (int i = 0; i < 4; i++)
			{
				Click(x, y, button);
				System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
				while (sw.ElapsedMilliseconds < 1500)
				{
					if (condition())
					{
						return;
					}
					Wait(20);
				}
			}
			throw new TimeoutException("clicked for " + what);
		}
	}
}
