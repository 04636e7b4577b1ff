/*
 * Runs MonoGame games from tests and drives them with real X input. GameThread keeps one
 * background thread that runs posted jobs in order. GameRunner posts a job that creates and runs
 * the game there, and blocks until the game object exists. GameProcess makes each game test run
 * again in a child `dotnet test` process chosen by the test's full name, so each process creates
 * at most one game. Errors on the game thread are stored and rethrown on the test thread by Check,
 * which every waiting helper calls.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

using Microsoft.Xna.Framework;

namespace MakeDungeon.Tests
{
	// テスト用: ゲームを専用のスレッドで Run し、xdotool で X サーバにマウス操作を送る
	// MonoGame は最初に触れたスレッドを UI スレッドとするので、どのゲームも同じスレッドで動かす
	public static class GameThread
	{
		/// <summary>
		/// Only the thread started below takes jobs from this queue, so they run one at a time in
		/// posting order. A job that runs a game holds the queue until that game exits.
		/// </summary>
		private static BlockingCollection<Action> jobs = new BlockingCollection<Action>();

		static GameThread()
		{
			Thread thread = new Thread(() =>
			{
				// GetConsumingEnumerable blocks while the queue is empty and never ends, because
				// nothing here calls CompleteAdding.
				foreach (Action job in jobs.GetConsumingEnumerable())
				{
					job();
				}
			});
			// Background, so this endless loop does not keep the test process alive.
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
			// Frame 1 is the calling test method. Its full name both selects the test through
			// --filter and, through the environment variable, marks the child that should run it.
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
				// Stderr is read asynchronously while stdout is read to the end, so the child
				// cannot stall on a full pipe.
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				// The child must both exit with 0 and print the "Passed!" summary. Otherwise both
				// streams go into the exception.
				if (p.ExitCode != 0 || !output.Contains("Passed!"))
				{
					throw new Exception("game test failed in its own process:\n" + output + err.Result);
				}
			}
			// False tells the parent test to return without running its body.
			return false;
		}
	}

	public class GameRunner<T> : IDisposable where T : Game
	{
		/// <summary>
		/// Set when the game job ends, whether Run returned or creation threw; Dispose waits on it.
		/// </summary>
		private ManualResetEvent finished = new ManualResetEvent(false);
		private Exception error;
		/// <summary>
		/// True only between creation and the end of Run; WaitUntil uses it to stop waiting on a
		/// game that has stopped.
		/// </summary>
		private volatile bool running;

		public T Game { get; private set; }

		public GameRunner(Func<T> create)
		{
			// Relative paths such as save/save.1 then resolve in the test output directory.
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			ManualResetEvent created = new ManualResetEvent(false);
			GameThread.Post(() =>
			{
				try
				{
					using (Game = create())
					{
						running = true;
						// Set before Run, so the constructor returns as soon as the game object
						// exists, not when its first frame is drawn.
						created.Set();
						Game.Run();
					}
				}
				catch (Exception e)
				{
					error = e;
					// Also set on failure so the constructor does not block forever; Check then
					// rethrows the error.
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
				// Polls every 20 ms. With timeoutMs 3000 that is about 150 checks before the
				// TimeoutException.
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

		protected static void XDoTool(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				p.WaitForExit();
			}
		}

		// ウィンドウ内の座標へマウスを動かす
		public void Move(int x, int y)
		{
			// x and y are relative to the client area. With the window at (100, 50), Move(400,
			// 462) sends mousemove 500 512.
			Rectangle b = Game.Window.ClientBounds;
			// SDL は XTest の動き (raw イベント) で位置を読み直すので、warp の後に 1 ドット往復させる
			XDoTool("mousemove " + (b.X + x) + " " + (b.Y + y) + " mousemove_relative 1 0 mousemove_relative -- -1 0");
			Wait(100);
		}

		// ボタンを 1 フレーム以上押し続けてから離す (1: 左, 3: 右)
		public void Click(int x, int y, int button = 1)
		{
			Move(x, y);
			XDoTool("mousedown " + button);
			Wait(100);
			XDoTool("mouseup " + button);
			Wait(250);
		}

		// キーを押したまま、押されたと読まれるまで待ってから離す
		public void Key(string key, Func<bool> seen)
		{
			// The key stays down until seen returns true. The finally block releases it even when
			// the wait times out or the game fails.
			XDoTool("keydown " + key);
			try
			{
				WaitUntil(seen, "key " + key);
			}
			finally
			{
				XDoTool("keyup " + key);
			}
		}

		public void Dispose()
		{
			if (Game != null)
			{
				// Exit ends Run, which lets the job finish and set finished. Dispose waits at most
				// 10 s for that.
				Game.Exit();
			}
			finished.WaitOne(10000);
		}
	}
}
