/*
 * Drives a real GameMain from its title screen for tests and reads its private state. Play builds
 * on GameRunner: the constructor waits for a ready title screen, Fresh first deletes old saves,
 * and NewGame and ToCommand click through the opening event. Get, Set and Call use reflection
 * along the base-type chain to reach private fields such as "ge", "controls", "eId" and "errMsg",
 * and to call private methods. OnFrame runs code on the game thread from a game component's
 * Update. The input helpers retry because a press can be missed when frames run long. MasterData
 * builds an entity from data files without any game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using GameCommonXna.Base;
using GameCommonXna.Controller;
using MakeDungeon;
using MakeDungeon.Controller;
using MakeDungeon.Character;
using MakeDungeon.Entity;
using MakeDungeon.Utils;
using Xunit;

namespace MakeDungeon.Tests
{
	// テスト用: 本物の GameMain をタイトル画面から動かし、状態を読む
	public class Play : GameRunner<GameMain>
	{
		public Play() : base(() => new GameMain(false))
		{
			// The title is ready when control 1 exists, its first sub mode is selected and its bl
			// field is set. The extra 300 ms lets the screen settle before input.
			WaitUntil(() => Title != null && Title.IsSelectedModeSub1st() && Get<object>(Title, "bl") != null, "title screen");
			Wait(300);
		}

		// 前のテストのセーブを消してから始める
		public static Play Fresh()
		{
			string save = Path.Combine(AppContext.BaseDirectory, "save");
			if (Directory.Exists(save))
			{
				// Saves left by earlier tests would change slot lists and confirm texts, so the
				// directory is deleted recursively.
				Directory.Delete(save, true);
			}
			return new Play();
		}

		public GameEntity Entity
		{
			// Read again on every access, so after a load it returns whatever entity the game
			// holds at that moment.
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
			// Modes are 1-based indexes into the controls list. For example, Main is null until
			// the list has two entries.
			return controls == null || controls.Count < mode ? null : (AbstractControlEx)controls[mode - 1];
		}

		// 非公開のフィールドを基底クラスまでたどって読む
		public static T Get<T>(object o, string name)
		{
			// Each level is searched on its own, because GetField on a derived type does not
			// return private fields declared in its base classes.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					// Unboxing cast: a T that does not match the field type throws
					// InvalidCastException.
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

		// タイトルの New Game を押し、メイン画面のイベント 0 が始まるまで待つ
		public void NewGame()
		{
			// (400, 462) is New Game. The two waits cover the switch to the main screen and the
			// start of event 0.
			Tap(400, 462);
			WaitUntil(() => Mode == 2, "main screen");
			WaitUntil(() => EventId == 0, "event 0");
		}

		// 新しいゲームを始め、説明を省略してコマンドモードに入る
		public static Play AtCommand()
		{
			Play p = Fresh();
			p.NewGame();
			p.ToCommand();
			return p;
		}

		public int EventId
		{
			get { return Get<int>(Main, "eId"); }
		}

		// メイン画面のメッセージ (エラー)
		public string Message
		{
			get { return Get<string>(Main, "errMsg"); }
		}

		// 負荷で 1 フレームが押下より長引くと押下と解放が同じフレームに入り、クリックが消える。
		// 反応 (done) がなければ押し直す
		public void ClickUntil(int x, int y, Func<bool> done, string what, int button = 1)
		{
			// Up to three clicks, each followed by a 3 s wait. A final 1 s wait turns a lasting
			// failure into a TimeoutException, about 10 s in all.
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

		// ゲームが押下を読むまで押し続けてから離し、入力待ちが明けるまで待つ
		// (負荷でフレームが長引いても押下が消えず、押し続けて二度読まれることもない)
		public void Tap(int x, int y, int button = 1)
		{
			Press(x, y, button);
			XDoTool("mouseup " + button);
			// Press returns once IsOverWaitTime turns false, so this waits for it to turn true
			// again before the next input.
			WaitUntil(() => Game.IsOverWaitTime(), "input wait");
		}

		// 押したまま 10 歩で (x2, y2) まで動かしてから離す
		public void Drag(int x1, int y1, int x2, int y2)
		{
			Press(x1, y1, 1);
			for (int i = 1; i <= 10; i++)
			{
				// Integer steps: from (0, 0) to (100, 50), step 3 is (30, 15) and step 10 is the
				// exact target.
				Move(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
			}
			XDoTool("mouseup 1");
			WaitUntil(() => Game.IsOverWaitTime(), "input wait");
		}

		// 読まれない押下 (ポインタを他に取られたときなど) は離して押し直す
		private void Press(int x, int y, int button)
		{
			for (int n = 0; ; n++)
			{
				// A press counts as read when IsOverWaitTime goes false. On the third timeout (n =
				// 2) the filter fails and the exception propagates.
				WaitUntil(() => Game.IsOverWaitTime(), "input wait");
				Move(x, y);
				XDoTool("mousedown " + button);
				try
				{
					WaitUntil(() => !Game.IsOverWaitTime(), "press read", 3000);
					return;
				}
				catch (TimeoutException) when (n < 2)
				{
					XDoTool("mouseup " + button);
				}
			}
		}

		// 新しいゲームのイベント 0 で説明を省略し (はい)、文字送りしてコマンドモードに入る。通ったイベントを順に返す
		public List<int> ToCommand()
		{
			ControlMain m = Main;
			List<int> events = new List<int>();
			// The loop runs while sub mode 1st is 4 and ends when the game reaches sub mode 2.
			WaitUntil(() => m.GetModeSub1st() == 4 || m.GetModeSub1st() == 2, "event 0");
			while (m.GetModeSub1st() == 4)
			{
				WaitUntil(() => Typed(m), "message typed");
				int id = Get<int>(m, "eId");
				// Each event id is recorded once, even though the loop passes it once per message
				// line.
				if (m.GetModeSub1st() == 4 && id >= 0 && (events.Count == 0 || events[events.Count - 1] != id))
				{
					events.Add(id);
				}
				// On the last line of event 0 it taps (330, 577), the はい that skips the tutorial;
				// otherwise (400, 520) advances the text.
				bool select = id == 0 && Get<int>(m, "eLine") == Entity.GetEventMessageLine(0) - 1;
				Tap(select ? 330 : 400, select ? 577 : 520);
			}
			WaitUntil(() => m.GetModeSub1st() == 2 && Get<object>(m, "blCmd") != null, "command mode");
			return events;
		}

		// イベントのメッセージを打ち終わるまで待ってはクリックし、次のイベントかゲームに戻るまで進める
		// (選択イベントは最後の行で止まる)
		public void Read(int id)
		{
			ControlMain cm = Main;
			GameEntity ge = Entity;
			Assert.Equal(id, EventId);
			while (EventId == id)
			{
				int line = Get<int>(cm, "eLine");
				// eCount counts typed characters; the line is done when it reaches the line's
				// length.
				WaitUntil(() => Get<int>(cm, "eCount") >= ge.GetEventMessage(id, line).Length, "line typed");
				// A select event stops on its last line so the caller makes the choice.
				if (ge.IsEventSelect(id) && line == ge.GetEventMessageLine(id) - 1)
				{
					return;
				}
				ClickUntil(400, 530, () => EventId != id || Get<int>(cm, "eLine") != line, "event " + id + " line " + line);
			}
		}

		private bool Typed(ControlMain m)
		{
			try
			{
				int id = Get<int>(m, "eId");
				// eId and eLine can change between these reads. An index that goes out of range
				// counts as not yet typed.
				return m.GetModeSub1st() != 4 || id < 0 || Get<int>(m, "eCount") >= Entity.GetEventMessage(id, Get<int>(m, "eLine")).Length;
			}
			catch (ArgumentOutOfRangeException)
			{
				return false;
			}
		}

		// ゲームのスレッドで、フレームの Update の後に実行する (状態を変えるため)
		public void OnFrame(Action action)
		{
			// The component is added on first use and reused for the rest of this Play.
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
			// Blocks the test thread until the action has run. WaitUntil also fails if the game
			// stops first.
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
				// Drains every queued action in one Update, in the order they were queued.
				while (Queue.TryDequeue(out a))
				{
					a();
				}
			}
		}

		// マスターデータだけを読んだ GameEntity (ゲームは動かさない)
		public static GameEntity MasterData()
		{
			// The Load methods read data files by relative path, so the directory must be set
			// first.
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			GameEntity ge = new GameEntity();
			DataUtil du = new DataUtil(ge);
			du.LoadRoomTrap();
			du.LoadRoomTreasure();
			du.LoadAction();
			du.LoadRoomNest();
			du.LoadRoomBoss();
			du.LoadVenturer();
			du.LoadEvent();
			return ge;
		}

		// 冒険者の名前がデータの何番目か (なければ -1)
		public static int NameIndex(GameEntity ge, Venturer v)
		{
			// If a name repeats, the last match wins; -1 when there is no match.
			int name = -1;
			for (int i = 0; i < ge.GetVenturerNameCount(); i++)
			{
				if (ge.GetVenturerName(i) == v.Name)
				{
					name = i;
				}
			}
			return name;
		}

		// 非公開のメソッドを呼ぶ (名前と引数の数で選ぶ)
		public static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				// DeclaredOnly limits each pass to one level, so a derived-class method wins. Only
				// the name and the parameter count are matched, and the first match is used.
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
							// Unwrapping lets the test see the exception the game code threw, not
							// the reflection wrapper.
							throw e.InnerException;
						}
					}
				}
			}
			throw new MissingMethodException(o.GetType().Name, name);
		}
	}
}
