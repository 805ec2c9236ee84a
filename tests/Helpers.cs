using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Taskulon.Tests
{
	/// <summary>
	/// Servers and folders the tests start for themselves, on 127.0.0.1 only.
	/// </summary>
	static class Helpers
	{
		public static string Bin
		{
			get { return Path.GetDirectoryName(typeof(Helpers).Assembly.Location); }
		}

		public static string TempDir()
		{
			// A new folder per call, so tests never share files. Nothing deletes it.
			string dir = Path.Combine(Path.GetTempPath(), "tk5test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port. The listener is stopped so the
			// server can bind that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Starts a process and waits until it accepts connections on port.
		/// </summary>
		public static Process StartServer(int port, string file, string args)
		{
			Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			// Both pipes are drained so a server that writes a lot never blocks on a full pipe.
			// Handlers must be attached before the reads begin.
			p.ErrorDataReceived += delegate { };
			p.OutputDataReceived += delegate { };
			p.BeginErrorReadLine();
			p.BeginOutputReadLine();
			// Up to 100 tries, 100 ms apart: about 10 s before the process is killed and the start
			// fails.
			for (int i = 0; i < 100; i++)
			{
				try
				{
					// The connection is closed at once; it only proves the port accepts.
					using (TcpClient c = new TcpClient("127.0.0.1", port))
						return p;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			p.Kill();
			throw new Exception("server did not start: " + file + " " + args);
		}

		public static Process StartFtp(int port, string dir, string user, string password)
		{
			return StartServer(port, "/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u {2} -P {3}", port, dir, user, password));
		}

		/// <summary>
		/// Runs the Windows Forms message loop until done says so or ms have passed.
		/// </summary>
		public static bool Pump(Func<bool> done, int ms)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < ms)
			{
				System.Windows.Forms.Application.DoEvents();
				// Keeps the loop from spinning while it waits.
				Thread.Sleep(10);
			}
			// done is asked again so a timeout still reports the final state.
			return done();
		}

		public static T Field<T>(object target, string name)
		{
			// Designer fields are private, so the lookup includes non-public fields.
			return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(target);
		}

		public static void Click(object target, string menuItem)
		{
			Field<System.Windows.Forms.MenuItem>(target, menuItem).PerformClick();
		}

		public static Process StartTaskServer(int port, string dir, params string[] users)
		{
			string args = string.Join(" ", Array.ConvertAll(users, u => "--user " + u));
			return StartServer(port, "/usr/bin/python3", string.Format("\"{0}\" --port {1} --dir \"{2}\" {3}", Path.Combine(Bin, "..", "stubs", "taskserver.py"), port, dir, args));
		}

		public static Process StartHttp(int port, string dir)
		{
			return StartServer(port, "/usr/bin/python3", string.Format("-m http.server {0} --bind 127.0.0.1 -d \"{1}\"", port, dir));
		}

		public static void Stop(Process p)
		{
			// Kill throws when the process has already exited; that is ignored.
			try { p.Kill(); p.WaitForExit(); } catch { }
		}
	}

	/// <summary>
	/// Answers the modal dialogs that open while it lives, each once, from a timer on the
	/// test's thread, and keeps their titles.
	/// </summary>
	sealed class Dialogs : IDisposable
	{
		/// <summary>
		/// A Windows Forms timer ticks on the test's thread, and only while messages are pumped,
		/// which a modal dialog's own loop does.
		/// </summary>
		private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
		private System.Collections.Generic.HashSet<System.Windows.Forms.Form> _seen = new System.Collections.Generic.HashSet<System.Windows.Forms.Form>();
		public System.Collections.Generic.List<string> Titles = new System.Collections.Generic.List<string>();

		public Dialogs(Action<System.Windows.Forms.Form> answer)
		{
			_timer.Interval = 50;
			_timer.Tick += delegate
			{
				// OpenForms is copied because answering a dialog can close it and change the
				// collection mid-loop.
				foreach (System.Windows.Forms.Form f in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms))
				{
					// _seen.Add is false for a form already answered, so a dialog still open on
					// the next tick is not answered twice.
					if (f.Modal && f.Visible && _seen.Add(f))
					{
						Titles.Add(f.Text);
						answer(f);
					}
				}
			};
			_timer.Start();
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
