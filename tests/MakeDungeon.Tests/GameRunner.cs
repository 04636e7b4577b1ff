using System;
using System.Diagnostics;
using System.Threading;

using Microsoft.Xna.Framework;

namespace MakeDungeon.Tests
{
	// テスト用: ゲームを自身のスレッドで Run し、xdotool で X サーバにマウス操作を送る
	public class GameRunner<T> : IDisposable where T : Game
	{
		private Thread thread;
		private Exception error;
		private volatile bool running;

		public T Game { get; private set; }

		public GameRunner(Func<T> create)
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			ManualResetEvent created = new ManualResetEvent(false);
			thread = new Thread(() =>
			{
				try
				{
					using (Game = create())
					{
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
			});
			thread.Start();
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

		// ウィンドウ内の座標へマウスを動かす
		public void Move(int x, int y)
		{
			Rectangle b = Game.Window.ClientBounds;
			XDoTool("mousemove " + (b.X + x) + " " + (b.Y + y));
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

		public void Dispose()
		{
			if (Game != null)
			{
				Game.Exit();
			}
			thread.Join(10000);
		}
	}
}
