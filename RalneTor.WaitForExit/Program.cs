/*
 * With one argument, waits until the process with that numeric ID exits while holding a mutex
 * named after the ID; with two, extracts each zip in a folder into the working directory, then
 * starts a program.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace RalneTor.WaitForExit
{
	internal class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
				return;

			if (args.Length == 1)
			{
				Process waitFor = null;
				int      id     = Int32.Parse(args[0]);

				var mutex = new Mutex(false, string.Format(CultureInfo.InvariantCulture, "WaitApplication_{0}", id));
				// Any other process waiting on this mutex name stays blocked until the target
				// process has exited and the mutex is released.
				mutex.WaitOne();

				try
				{
					waitFor = Process.GetProcessById(id);
				}
				catch
				{
					// An ID with no running process throws here, so the mutex is released and
					// nothing is waited for.
					mutex.ReleaseMutex();
					return;
				}

				waitFor.WaitForExit();
				// Mono returns from WaitForExit at once for a process it did not start, so the PID
				// is looked up again until it is gone.
				while (!waitFor.HasExited)
				{
					Thread.Sleep(200);
					try { waitFor = Process.GetProcessById(id); }
					catch (ArgumentException) { break; }
				}

				mutex.ReleaseMutex();
			}
			else
			{
				string[] files = Directory.GetFiles(args[0],
				                                    "*.zip");
				string launch = args[1];

				foreach (string file in files)
				{
					var zip = new FastZip();
					zip.CreateEmptyDirectories = true;
					// Extracted files always overwrite existing ones in the current directory, and
					// empty directories in the archive are created as well.
					zip.ExtractZip(file, ".", FastZip.Overwrite.Always, null, null, null, false);
				}
				
				var psi = new ProcessStartInfo(launch);
				psi.WindowStyle = ProcessWindowStyle.Normal;
				Process.Start(psi);
			}
		}
	}
}
