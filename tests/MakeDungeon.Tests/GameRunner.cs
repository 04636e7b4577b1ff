using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MakeDungeon.Tests
{
	// テスト用: ゲームを専用のスレッドで Run し、xdotool で X サーバにマウス操作を送る
	// MonoGame は最初に触れたスレッドを UI スレッドとするので、どのゲームも同じスレッドで動かす
	public static class GameThread
	{
		private static BlockingCollection<Action> jobs = new BlockingCollection<Action>();

		static GameThread()
		{
			Thread thread = new Thread(() =>
			{
				foreach (Action job in jobs.GetConsumingEnumerable())
				{
					job();
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		public static void Post(Action job)
		{
			jobs.Add(job);
		}
	}

	// MonoGame (DesktopGL) は一つのプロセスで二つ目のゲームを作ると落ちるため、
	// ゲームを使うテストは一つずつ子プロセスの dotnet test で走らせる
	public static class GameProcess
	{
		private const string VARIABLE = "MD_GAME_TEST";

		// 子プロセスなら true (テスト本体を続ける)。親なら子を走らせて結果を確かめ、false を返す
		public static bool IsChild()
		{
			System.Reflection.MethodBase m = new StackFrame(1).GetMethod();
			string name = m.DeclaringType.FullName + "." + m.Name;
			if (Environment.GetEnvironmentVariable(VARIABLE) == name)
			{
				return true;
			}
			ProcessStartInfo psi = new ProcessStartInfo("dotnet");
			psi.ArgumentList.Add("test");
			psi.ArgumentList.Add(typeof(GameProcess).Assembly.Location);
			psi.ArgumentList.Add("--filter");
			psi.ArgumentList.Add("FullyQualifiedName=" + name);
			psi.Environment[VARIABLE] = name;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0 || !output.Contains("Passed!"))
				{
					throw new Exception("game test failed in its own process:\n" + output + err.Result);
				}
			}
			return false;
		}
	}

	public class GameRunner<T> : IDisposable where T : Game
	{
		private ManualResetEvent finished = new ManualResetEvent(false);
		private MouseRefresh refresh;

		// SDL は XInput2 の raw イベントが来たときだけ X のポインタを読み直すが、Xvfb では
		// xdotool の操作にそれが来ない。ゲームのスレッドで同じ位置へ warp させて読み直させる
		private class MouseRefresh : GameComponent
		{
			public volatile bool Pending;
			public int X;
			public int Y;

			public MouseRefresh(Game game) : base(game) { }

			public override void Update(GameTime gameTime)
			{
				if (Pending)
				{
					Mouse.SetPosition(X, Y);
					Pending = false;
				}
			}
		}

		private Exception error;
		private volatile bool running;

		public T Game { get; private set; }

		public GameRunner(Func<T> create)
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			ManualResetEvent created = new ManualResetEvent(false);
			GameThread.Post(() =>
			{
				try
				{
					using (Game = create())
					{
						refresh = new MouseRefresh(Game);
						Game.Components.Add(refresh);
						running = true;
						created.Set();
						Game.Run();
					}
				}
				catch (Exception e)
				{
					error = e;
					created.Set();
				}
				running = false;
				finished.Set();
			});
			created.WaitOne();
			Check();
		}

		public void Check()
		{
			if (error != null)
			{
				throw new Exception("game thread failed", error);
			}
		}

		// 条件が成り立つまで待つ
		public void WaitUntil(Func<bool> condition, string what, int timeoutMs = 20000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!condition())
			{
				Check();
				if (!running || sw.ElapsedMilliseconds > timeoutMs)
				{
					throw new TimeoutException("waited for " + what);
				}
				Thread.Sleep(20);
			}
		}

		public void Wait(int ms)
		{
			Thread.Sleep(ms);
			Check();
		}

		private static void XDoTool(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				p.WaitForExit();
			}
		}

		private void Refresh(int x, int y)
		{
			refresh.X = x;
			refresh.Y = y;
			refresh.Pending = true;
			WaitUntil(() => !refresh.Pending, "mouse refresh");
		}

		// ウィンドウ内の座標へマウスを動かす
		public void Move(int x, int y)
		{
			Rectangle b = Game.Window.ClientBounds;
			XDoTool("mousemove " + (b.X + x) + " " + (b.Y + y));
			Refresh(x, y);
			Wait(100);
		}

		// ボタンを 1 フレーム以上押し続けてから離す (1: 左, 3: 右)
		public void Click(int x, int y, int button = 1)
		{
			Move(x, y);
			XDoTool("mousedown " + button);
			Refresh(x, y);
			Wait(100);
			XDoTool("mouseup " + button);
			Refresh(x, y);
			Wait(250);
		}

		public void Dispose()
		{
			if (Game != null)
			{
				Game.Exit();
			}
			finished.WaitOne(10000);
		}
	}
}
