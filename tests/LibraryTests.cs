using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using RalneTor.FTP;
using Xunit;

namespace Taskulon.Tests
{
	public class FtpClientTests
	{
		[Fact]
		public void UploadsWithPasvAndPortAndReadsBack()
		{
			string dir = Helpers.TempDir(), local = Helpers.TempDir();
			int port = Helpers.FreePort();
			Process server = Helpers.StartFtp(port, dir, "user", "secret");
			try
			{
				byte[] data = new byte[70000];
				// A fixed seed makes the 70000 bytes the same on every run.
				new Random(1).NextBytes(data);
				File.WriteAllBytes(Path.Combine(local, "a.bin"), data);

				FTPClient client = new FTPClient("127.0.0.1", port, 5000);
				client.Login("user", "secret");
				client.TransferMode = TransferMode.BINARY;
				client.DataMode = DataMode.PASV;
				client.SendSTOR("pasv.bin", Path.Combine(local, "a.bin"));
				// The same file is stored once in each data mode.
				client.DataMode = DataMode.PORT;
				client.SendSTOR("port.bin", Path.Combine(local, "a.bin"));
				client.DataMode = DataMode.PASV;
				// Reading the PORT upload back through PASV checks the download path against a
				// known file.
				client.SendRECV("port.bin", Path.Combine(local, "back.bin"));
				ServerReply reply = client.SendCMD("MKD sub");
				Assert.Equal("257", reply.Code);
				Assert.Contains("sub", reply.Message);
				// A failed command comes back as a reply code, while a failed transfer throws
				// CommandException and leaves no local file.
				Assert.Equal("550", client.SendCMD("CWD missing").Code);
				Assert.Throws<CommandException>(() => client.SendRECV("missing.bin", Path.Combine(local, "none")));
				client.SendQUIT();

				Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "pasv.bin")));
				Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "port.bin")));
				Assert.Equal(data, File.ReadAllBytes(Path.Combine(local, "back.bin")));
				Assert.False(File.Exists(Path.Combine(local, "none")));
			}
			finally
			{
				Helpers.Stop(server);
			}
		}

		[Fact]
		public void WrongPasswordRaises()
		{
			int port = Helpers.FreePort();
			Process server = Helpers.StartFtp(port, Helpers.TempDir(), "user", "secret");
			try
			{
				FTPClient client = new FTPClient("127.0.0.1", port, 5000);
				// A refused login throws rather than returning a reply.
				Assert.Throws<CommandException>(() => client.Login("user", "wrong"));
			}
			finally
			{
				Helpers.Stop(server);
			}
		}
	}

	public class WaitForExitTests
	{
		static Process Run(string args, string workDir)
		{
			// The tool runs under mono in workDir, which it uses as its current folder.
			return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Helpers.Bin, "RalneTor.WaitForExit.exe") + "\" " + args) { UseShellExecute = false, WorkingDirectory = workDir });
		}

		[Fact]
		public void ReturnsOnlyAfterThePidHasExited()
		{
			Process sleeper = Process.Start(new ProcessStartInfo("sleep", "2") { UseShellExecute = false });
			Process wait = Run(sleeper.Id.ToString(), Helpers.TempDir());
			// The sleeper lasts 2 s, so the wait must still run at 1 s and end well within 10 s.
			Assert.False(wait.WaitForExit(1000));
			Assert.True(wait.WaitForExit(10000));
			Assert.True(sleeper.HasExited);
		}

		[Fact]
		public void LeavesItsMutexFreeOnceThePidHasExited()
		{
			Process sleeper = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false });
			// Main is non-public and static; it runs in this process so its mutex can be probed
			// here.
			System.Reflection.MethodInfo main = System.Reflection.Assembly.LoadFrom(Path.Combine(Helpers.Bin, "RalneTor.WaitForExit.exe"))
				.GetType("RalneTor.WaitForExit.Program").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			main.Invoke(null, new object[] { new[] { sleeper.Id.ToString() } });
			using (System.Threading.Mutex mutex = new System.Threading.Mutex(false, "WaitApplication_" + sleeper.Id))
			{
				bool free = false;
				// Mutexes are owned per thread and are re-entrant, so the probe runs on another
				// thread. On this thread WaitOne could succeed even if Main had left the mutex
				// held. WaitOne(0) does not wait, and a mutex taken here is released again.
				System.Threading.Thread other = new System.Threading.Thread(() => { free = mutex.WaitOne(0); if (free) mutex.ReleaseMutex(); });
				other.Start();
				other.Join();
				Assert.True(free);
			}
		}

		[Fact]
		public void UnzipsEveryZipIntoTheCurrentFolderAndStartsTheProgram()
		{
			string folder = Helpers.TempDir(), work = Helpers.TempDir();
			using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "update.zip"), ZipArchiveMode.Create))
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("Plugins/new.txt").Open()))
					w.Write("new plugin");
			string program = Path.Combine(work, "restart.sh");
			// The script leaves started.txt behind, which proves the program was started.
			File.WriteAllText(program, "#!/bin/sh\necho started > \"" + Path.Combine(work, "started.txt") + "\"\n");
			// Without the execute bit the script cannot be started.
			Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();

			// Arguments are the folder holding the zip and the program to start. The zip is
			// unpacked into work, the current folder.
			Assert.True(Run("\"" + folder + "\" \"" + program + "\"", work).WaitForExit(20000));
			Assert.Equal("new plugin", File.ReadAllText(Path.Combine(work, "Plugins", "new.txt")));
			// The program runs on its own after the tool exits, so the file is polled for up to 5
			// s.
			for (int i = 0; i < 50 && !File.Exists(Path.Combine(work, "started.txt")); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(File.Exists(Path.Combine(work, "started.txt")));
		}
	}
}
