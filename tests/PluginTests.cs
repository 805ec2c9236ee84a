using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Taskulon.Database;
using Taskulon.PluginInterface;
using Taskulon5000;
using System.Windows.Forms;
using Xunit;

namespace Taskulon.Tests
{
	/// <summary>
	/// Plugins as Main loads them from Plugins/.
	/// </summary>
	public class NotificationsTests
	{
		/// <summary>
		/// With TimePrior at one second, a task due three seconds out should pop up about two
		/// seconds later, well inside the six-second waits below.
		/// </summary>
		[Fact]
		public void DueTaskPopsUpCheckedTaskDoesNotAndTurningOffStopsTheWorker()
		{
			Main main = MainTests.Start();
			List<string> shown = new List<string>();
			main.ShowNotifyEvent += (sender, e) => shown.Add(e.Title);
			IPlugin plugin = main.Plugins.Single(p => p.Title == "Notifications");
			main.SetSetting("Notifications", "TimePrior", "00:00:01");
			DateTime now = DateTime.Now;
			// A task due in 40 days is beyond the longest single wait: the worker waits on.
			main.TasksDB.TaskList.AddTaskListRow("far", 4, now, "Far off", "", null, now.AddDays(40), false, false, false, 2, 0f, false);
			// The row due in 40 days must not make the worker thread end; give it time to take
			// that row in.
			Helpers.Pump(() => false, 300);
			Assert.True(Helpers.Field<Thread>(plugin, "_notifyThread").IsAlive);
			// This row is already checked and due at the same moment as the next one, so it must
			// never pop up.
			main.TasksDB.TaskList.AddTaskListRow("done", 0, now, "Already done", "", null, now.AddSeconds(3), true, false, false, 2, 0f, false);
			main.TasksDB.TaskList.AddTaskListRow("due", 1, now, "Pay the rent", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);

			Assert.True(Helpers.Pump(() => shown.Count > 0, 6000));
			// Wait a little longer so that a late popup for the checked task would show up in the
			// count.
			Helpers.Pump(() => false, 500);
			Assert.Equal(new[] { "Pay the rent" }, shown);
			now = DateTime.Now;
			// Two unchecked tasks due at the same moment give one combined popup, not two.
			main.TasksDB.TaskList.AddTaskListRow("x", 2, now, "One", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);
			main.TasksDB.TaskList.AddTaskListRow("y", 3, now, "Two", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);
			Assert.True(Helpers.Pump(() => shown.Count > 1, 6000));
			Assert.Equal("MULTIPLE TASKS!", shown[1]);

			// Keep this thread object, since turning notifications off may replace the field.
			Thread worker = Helpers.Field<Thread>(plugin, "_notifyThread");
			main.SetSetting("Notifications", "ShowNotifications", "False");
			// There is no pump before this check, so switching the setting off has to stop the
			// worker before SetSetting returns.
			Assert.False(worker.IsAlive);
			Assert.False(Helpers.Field<Thread>(plugin, "_notifyThread").IsAlive);
			MainTests.Exit(main);
		}
	}

	public class TipOfTheDayTests
	{
		[Fact]
		public void TipsFollowDidYouKnowAndNextGoesRound()
		{
			// A fresh data folder is set before CheckEvaluation and before Main is built.
			Program._dataPath = Helpers.TempDir();
			List<string> startTips = new List<string>();
			Assert.True(Program.CheckEvaluation());
			Main main = new Main(new string[0]);
			// Every form that opens during start-up is recorded by title and closed with Cancel.
			using (new Dialogs(f => { startTips.Add(f.Text); f.DialogResult = DialogResult.Cancel; }))
			{
				main.Show();
				Helpers.Pump(() => startTips.Contains("Tip of the Day"), 2000);
			}
			Assert.Contains("Tip of the Day", startTips);
			IPlugin plugin = main.Plugins.Single(p => p.Title == "TipOfTheDay");
			Assert.Equal(PluginType.WINDOW_SHOWONSTART, plugin.Type);

			Form tips = plugin.CreateForm();
			tips.Show();
			Label tip = Helpers.Field<Label>(tips, "label_tip");
			string first = tip.Text;
			List<string> seen = new List<string>();
			// Click Next until the first tip comes round again; the cap of 100 ends the loop if it
			// never does.
			do
			{
				seen.Add(tip.Text);
				Helpers.Field<Button>(tips, "button_next").PerformClick();
			} while (tip.Text != first && seen.Count < 100);
			Assert.Equal(first, tip.Text);
			Assert.True(seen.Count > 1);
			// No tip may appear twice before the first one returns.
			Assert.Equal(seen.Count, seen.Distinct().Count());

			// Unchecking the box writes the setting and moves the plugin to the menu at once, with
			// no pump.
			Helpers.Field<CheckBox>(tips, "checkBox_showAtStart").Checked = false;
			Assert.Equal("False", main.GetSetting("Taskulon", "DidYouKnow", "True"));
			Assert.Equal(PluginType.WINDOW_SHOWONMENU, plugin.Type);
			tips.Close();
			MainTests.Exit(main);
		}
	}

	public class PublishHTMLTests
	{
		/// <summary>
		/// Every dialog the publish raises is answered OK, and its title is kept so callers can
		/// count failures.
		/// </summary>
		static void Publish(Main main, string directory, int port, List<string> dialogs)
		{
			main.SetSetting("PublishHTML", "Host", "127.0.0.1");
			main.SetSetting("PublishHTML", "Port", port.ToString());
			main.SetSetting("PublishHTML", "UserName", "user");
			main.SetSetting("PublishHTML", "Password", "secret");
			main.SetSetting("PublishHTML", "DirectoryPath", directory);
			MenuItem plugins = Helpers.Field<MenuItem>(main, "menu_File_Plugins");
			using (new Dialogs(f => { dialogs.Add(f.Text); f.DialogResult = DialogResult.OK; }))
				plugins.MenuItems.Cast<MenuItem>().Single(m => m.Text == "PublishHTML").PerformClick();
		}

		[Fact]
		public void PublishesTheTreeAndItsPagesToTheServer()
		{
			string root = Helpers.TempDir();
			int port = Helpers.FreePort();
			System.Diagnostics.Process server = Helpers.StartFtp(port, root, "user", "secret");
			try
			{
				Main main = MainTests.Start();
				DateTime now = DateTime.Now;
				// The angle brackets and ampersand must come out HTML-escaped in the list and item
				// pages.
				Tasks.TaskListRow parent = main.TasksDB.TaskList.AddTaskListRow("p1", 0, now, "Parent <one>", "Top & level", null, now.AddDays(1), false, false, false, 2, 3.5f, false);
				// A checked child is drawn struck through in list.html.
				main.TasksDB.TaskList.AddTaskListRow("c1", parent, 0, now, "Done child", "", null, now, true, false, false, 2, 0f, false);
				main.TasksDB.TaskList.AddTaskListRow("r2", 1, now, "Second root", "", null, now, false, false, false, 2, 0f, false);
				main.TasksDB.TaskHistory.AddTaskHistoryRow("p1", now, "began work", (int)Types.WorkStatus.WORKING);
				List<string> dialogs = new List<string>();

				Publish(main, "/site", port, dialogs);

				// A successful publish shows no dialog at all.
				Assert.Empty(dialogs);
				string site = System.IO.Path.Combine(root, "site");
				Assert.Equal(new[] { "blank.html", "index.html", "list.html" }, System.IO.Directory.GetFiles(site).Select(System.IO.Path.GetFileName).OrderBy(n => n));
				Assert.Equal(new[] { "01.gif", "02.gif", "03.gif", "04.gif" }, System.IO.Directory.GetFiles(System.IO.Path.Combine(site, "images")).Select(System.IO.Path.GetFileName).OrderBy(n => n));
				// There is one page per task, named after its NodeID.
				Assert.Equal(new[] { "c1.html", "p1.html", "r2.html" }, System.IO.Directory.GetFiles(System.IO.Path.Combine(site, "items")).Select(System.IO.Path.GetFileName).OrderBy(n => n));
				string list = System.IO.File.ReadAllText(System.IO.Path.Combine(site, "list.html"));
				Assert.Contains("Parent &lt;one&gt;", list);
				Assert.Matches("<strike>\\s*<A HREF=\"items/c1.html\"", list);
				Assert.Contains("<IMG SRC=\"images/02.gif\"", list);
				string item = System.IO.File.ReadAllText(System.IO.Path.Combine(site, "items", "p1.html"));
				Assert.Contains("Top &amp; level", item);
				Assert.Contains("3.5", item);
				Assert.Contains("began work", item);
				Assert.Contains(Types.StatusString(Types.WorkStatus.WORKING), item);

				string empty = Helpers.TempDir();
				// A missing remote folder gives one dialog and must not create that folder on the
				// server.
				Publish(main, "/no/such/place", port, dialogs);
				Assert.Equal(new[] { "Taskulon5000" }, dialogs);
				Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(root, "no")));
				Assert.Equal(new[] { "site" }, System.IO.Directory.GetDirectories(root).Select(System.IO.Path.GetFileName));
				// No server at all is reported too, and the program goes on.
				Publish(main, "/site", Helpers.FreePort(), dialogs);
				// The unreachable port adds a second dialog with its own title.
				Assert.Equal(new[] { "Taskulon5000", "Taskulon5000 Error" }, dialogs);

				// A folder given relative to the login folder gets its images and pages too.
				Publish(main, "rel", port, dialogs);
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(root, "rel", "images", "01.gif")));
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(root, "rel", "items", "p1.html")));
				MainTests.Exit(main);
			}
			finally
			{
				Helpers.Stop(server);
			}
		}
	}

	public class TaskNetworkingTests
	{
		static IPlugin Connect(Main main, int port, string user, string password)
		{
			// AutoDownload is off, so tasks only arrive on the "Download Available Tasks" click
			// further down.
			main.SetSetting("ServerClient", "AutoDownload", "False");
			main.SetSetting("ServerClient", "Host", "127.0.0.1");
			main.SetSetting("ServerClient", "Port", port.ToString());
			main.SetSetting("ServerClient", "UserName", user);
			main.SetSetting("ServerClient", "Password", password);
			main.SetSetting("ServerClient", "Enable", "True");
			return main.Plugins.Single(p => p.Title == "TaskNet");
		}

		[Fact]
		public void ASentTaskArrivesCountedDownloadedAndLeavesTheQueue()
		{
			string queue = Helpers.TempDir();
			int port = Helpers.FreePort();
			// The queue folder holds one file per user; bob.json is read back at the end.
			System.Diagnostics.Process server = Helpers.StartTaskServer(port, queue, "alice:a", "bob:b");
			try
			{
				Main alice = MainTests.Start();
				IPlugin plugin = Connect(alice, port, "alice", "a");
				DateTime now = DateTime.Now;
				alice.TasksDB.TaskList.AddTaskListRow("t1", 0, now, "Fix the roof", "before winter", alice.TasksDB.Priority[0], now.AddDays(2), false, false, false, 2, 3f, false);
				alice.TasksDB.TaskList.AddTaskListRow("t2", 1, now, "Paint", "", alice.TasksDB.Priority[1], now, false, false, false, 2, 0f, false);
				alice.TasksDB.TaskList.AddTaskListRow("t3", 2, now, "Sweep", "", alice.TasksDB.Priority[2], now, false, false, false, 2, 0f, false);
				List<string> notes = new List<string>();
				alice.ShowNotifyEvent += (s, e) => notes.Add(e.Description);
				Assert.Equal(MenuType.MY_OWN_MENU, plugin.MenuType);
				// MY_OWN_MENU puts the plugin's menu second on the main menu bar.
				Assert.Same(plugin.MenuItem, Helpers.Field<MainMenu>(alice, "mainMenu1").MenuItems[1]);

				plugin.MenuItem.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Send/View Tasks").PerformClick();
				Form tab = Helpers.Field<RalneTor.TabbedMDI.TabControl>(alice, "tabbedMDI").SelectedTab.Control;
				Assert.Equal("Send/View Tasks", tab.Text);
				// RefreshView is called directly to fill the task combo box before sending.
				tab.GetType().GetMethod("RefreshView").Invoke(tab, null);
				Helpers.Field<TextBox>(tab, "textBox_user").Text = "bob";
				ComboBox tasks = Helpers.Field<ComboBox>(tab, "comboBox_task");
				List<string> said = new List<string>();
				// Each send raises one confirmation dialog, so three sends give exactly three.
				for (int i = 0; i < 3; i++)
				{
					tasks.SelectedIndex = i;
					using (new Dialogs(f => { said.Add(f.Text); f.DialogResult = DialogResult.OK; }))
						Helpers.Field<Button>(tab, "button_send").PerformClick();
				}
				Assert.Equal(3, said.Count);
				RalneTor.TabbedMDI.TabControl tabs = Helpers.Field<RalneTor.TabbedMDI.TabControl>(alice, "tabbedMDI");
				// A left click 8 pixels in from the tab strip's top-right corner closes the
				// selected tab.
				typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, tabs.Width - 8, 8, 0) });
				Assert.True(tab.IsDisposed);
				Assert.Equal(new[] { "TaskList" }, tabs.TabPages.Cast<RalneTor.TabbedMDI.TabPage>().Select(t => t.Text));
				MainTests.Exit(alice);

				Main bob = MainTests.Start();
				notes.Clear();
				bob.ShowNotifyEvent += (s, e) => notes.Add(e.Description);
				// The refusal dialog is answered through Invoke, on the form's own thread.
				using (Dialogs refused = new Dialogs(f => f.Invoke(new MethodInvoker(() => f.DialogResult = DialogResult.OK))))
				{
					plugin = Connect(bob, port, "bob", "wrong");
					Assert.True(Helpers.Pump(() => refused.Titles.Count > 0, 8000));
				}
				Assert.Null(bob.TasksDB.TaskList.FindByNodeID("t1"));

				// Changing only the password is enough to log in and get the count notice.
				bob.SetSetting("ServerClient", "Password", "b");
				Assert.True(Helpers.Pump(() => notes.Count > 0, 5000));
				// A manual check reports the same count again, since nothing has been downloaded
				// yet.
				plugin.MenuItem.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Check for New Tasks").PerformClick();
				Assert.True(Helpers.Pump(() => notes.Count > 1, 5000));
				Assert.Equal(new[] { "3 available tasks.", "3 available tasks." }, notes);

				// Bob's own task holds SortOrder 0, so the three downloaded tasks take 1, 2 and 3.
				bob.TasksDB.TaskList.AddTaskListRow("own", 0, now, "Bob own task", "", bob.TasksDB.Priority[1], now, false, false, false, 2, 0f, false);
				plugin.MenuItem.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Download Available Tasks").PerformClick();
				Assert.True(Helpers.Pump(() => bob.TasksDB.TaskList.FindByNodeID("t1") != null && notes.Count > 2, 5000));
				Tasks.TaskListRow got = bob.TasksDB.TaskList.FindByNodeID("t1");
				Assert.Equal("Fix the roof", got.Title);
				Assert.True(got.Downloaded);
				Assert.Equal(now.AddDays(2), got.DueDate);
				Assert.Equal(3f, got.EstWorkHours);
				Assert.EndsWith("[FROM]alice", got.Description);
				Assert.Equal("3 tasks recieved.", notes[2]);
				Assert.Equal(new[] { "High", "Normal", "Low" }, new[] { "t1", "t2", "t3" }.Select(id => bob.TasksDB.TaskList.FindByNodeID(id).PriorityRow.Title));
				// The downloaded tasks go after Bob's own task, in the order they came.
				Assert.Equal(new[] { 1, 2, 3 }, new[] { "t1", "t2", "t3" }.Select(id => bob.TasksDB.TaskList.FindByNodeID(id).SortOrder));
				// Give the server time to write the emptied queue back to bob.json.
				Helpers.Pump(() => false, 500);
				Assert.Equal("[]", System.IO.File.ReadAllText(System.IO.Path.Combine(queue, "bob.json")));
				MainTests.Exit(bob);
			}
			finally
			{
				Helpers.Stop(server);
			}
		}
	}

	public class UpdaterTests
	{
		static string Md5(byte[] data)
		{
			// This gives upper-case hex with the dashes removed, the same form as the MD5 values
			// in updates.xml.
			return BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(data)).Replace("-", "");
		}

		static Form CheckFor(Main main, string what)
		{
			MenuItem updates = Helpers.Field<MenuItem>(main, "menu_File").MenuItems.Cast<MenuItem>().Single(m => m.Text == "Updates");
			updates.MenuItems.Cast<MenuItem>().Single(m => m.Text == what).PerformClick();
			// Each click opens a new updater form; the last one open is the one just opened.
			return Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "PForm_Updater");
		}

		static string[] Names(ListView list)
		{
			// Each entry reads "name version", with " checked" appended when ticked.
			return list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text + (i.Checked ? " checked" : "")).ToArray();
		}

		[Fact]
		public void ListsNewerFilesAndChecksTheirMd5BeforeHandingOver()
		{
			string site = Helpers.TempDir(), work = Helpers.TempDir();
			byte[] good = System.Text.Encoding.ASCII.GetBytes("a new Taskulon5000");
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(site, "tk5.zip"), good);
			// This file has the same bytes as tk5.zip, but the manifest gives it the MD5 of other
			// bytes, so its check must fail.
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(site, "tampered.zip"), good);
			// Only newer versions are offered as updates, so Notifications at 0.1 is left out;
			// among the plugins, only Calendar is not already installed.
			System.IO.File.WriteAllText(System.IO.Path.Combine(site, "updates.xml"), string.Format(@"<UPDATES>
<FILE NAME=""Taskulon5000"" URI=""tk5.zip"" MD5=""{0}"" TYPE=""UPDATE"" ACTION=""UNZIP"" VERSION=""99.0"" DESCRIPTION="""" />
<FILE NAME=""TaskList"" URI=""tampered.zip"" MD5=""{1}"" TYPE=""UPDATE"" ACTION=""UNZIP"" VERSION=""99.1"" DESCRIPTION="""" />
<FILE NAME=""Notifications"" URI=""old.zip"" MD5="""" TYPE=""UPDATE"" ACTION=""UNZIP"" VERSION=""0.1"" DESCRIPTION="""" />
<FILE NAME=""Calendar"" URI=""calendar.zip"" MD5="""" TYPE=""PLUGINS"" ACTION=""UNZIP"" VERSION=""1.0"" DESCRIPTION=""Shows a calendar"" />
<FILE NAME=""PublishHTML"" URI=""publish.zip"" MD5="""" TYPE=""PLUGINS"" ACTION=""UNZIP"" VERSION=""9.0"" DESCRIPTION=""installed already"" />
</UPDATES>", Md5(good), Md5(System.Text.Encoding.ASCII.GetBytes("something else"))));
			int port = Helpers.FreePort();
			System.Diagnostics.Process server = Helpers.StartHttp(port, site);
			// The updater writes temp/ and the .bat files to the current directory, so it is
			// switched to a scratch folder and restored in finally.
			string cwd = Environment.CurrentDirectory;
			try
			{
				Environment.CurrentDirectory = work;
				Main main = MainTests.Start();
				object options = main.Plugins.Single(p => p.Title == "Updater").Options;
				Assert.StartsWith("https://", (string)options.GetType().GetProperty("UpdateAddress").GetValue(options));
				main.SetSetting("Updater", "UpdateAddress", string.Format("http://127.0.0.1:{0}/", port));

				Form plugins = CheckFor(main, "Get New Plugins");
				Assert.Equal(new[] { "Calendar Shows a calendar checked" }, Names(Helpers.Field<ListView>(plugins, "listViewUpdates")));
				// Mono leaves a button under 22 pixels high without its text.
				Assert.True(Helpers.Field<Button>(plugins, "buttonUpdates").Height >= 22);
				// calendar.zip is missing on the server: a download problem, not a failed check.
				List<string> said = new List<string>();
				// A message box built on a form keeps its text in msgbox_text; other forms are
				// recorded by their title.
				Action<Form> tell = f => { System.Reflection.FieldInfo text = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); said.Add(text == null ? f.Text : (string)text.GetValue(f)); f.DialogResult = DialogResult.OK; };
				using (new Dialogs(tell))
				{
					Helpers.Field<Button>(plugins, "buttonUpdates").PerformClick();
					Assert.True(Helpers.Pump(() => said.Count > 0, 5000));
				}
				Assert.StartsWith("Problem Downloading Files", said[0]);
				said.Clear();
				plugins.Close();

				Form updater = CheckFor(main, "Check for Updates");
				Assert.Equal("Taskulon5000 " + main.Version, Names(Helpers.Field<ListView>(updater, "listViewCurrent"))[0]);
				Assert.Contains("TaskList " + main.Plugins.Single(p => p.Title == "TaskList").Version, Names(Helpers.Field<ListView>(updater, "listViewCurrent")));
				ListView offered = Helpers.Field<ListView>(updater, "listViewUpdates");
				Assert.Equal(new[] { "Taskulon5000 99.0 checked", "TaskList 99.1 checked" }, Names(offered));

				using (new Dialogs(tell))
				{
					// With Taskulon5000 unticked, only the tampered file is fetched; after the
					// failed check, neither it nor wait.bat may remain.
					offered.Items[0].Checked = false;
					Helpers.Field<Button>(updater, "buttonUpdates").PerformClick();
					Assert.True(Helpers.Pump(() => said.Count > 0, 5000));
					Assert.Contains("security check failed", said[0]);
					Assert.False(System.IO.File.Exists(System.IO.Path.Combine(work, "temp", "tampered.zip")));
					Assert.False(System.IO.File.Exists(System.IO.Path.Combine(work, "wait.bat")));

					offered.Items[0].Checked = true;
					offered.Items[1].Checked = false;
					// A second click while the download runs changes nothing.
					Helpers.Field<Button>(updater, "buttonUpdates").PerformClick();
					Helpers.Field<Button>(updater, "buttonUpdates").PerformClick();
					Assert.True(Helpers.Pump(() => said.Count > 1 && System.IO.File.Exists(System.IO.Path.Combine(work, "cleanup.bat")), 8000));
				}
				Assert.Contains("needs to be closed", said[1]);
				Assert.Equal(good, System.IO.File.ReadAllBytes(System.IO.Path.Combine(work, "temp", "tk5.zip")));
				Assert.EndsWith("RalneTor.WaitForExit.exe %1\r\ncall copy_files.bat\r\ncall cleanup.bat\r\n", System.IO.File.ReadAllText(System.IO.Path.Combine(work, "wait.bat")));
				Assert.Contains("start /wait RalneTor.WaitForExit.exe temp .\\Taskulon5000.exe", System.IO.File.ReadAllText(System.IO.Path.Combine(work, "copy_files.bat")));
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(work, "cleanup.bat")));
				// The helper executable is copied next to the batch files, byte for byte.
				Assert.Equal(System.IO.File.ReadAllBytes(System.IO.Path.Combine(Helpers.Bin, "RalneTor.WaitForExit.exe")), System.IO.File.ReadAllBytes(System.IO.Path.Combine(work, "RalneTor.WaitForExit.exe")));

				// Here wait.bat cannot start (no Windows command interpreter), so the hand-over that
				// follows it is raised directly: the updater's ShutDownTaskulon closes Taskulon5000.
				updater.GetType().GetMethod("OnShutDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(updater, new object[] { EventArgs.Empty });
				// The question raised while closing is answered No, and Main must be disposed
				// within five seconds.
				using (new Dialogs(f => f.DialogResult = DialogResult.No))
					Assert.True(Helpers.Pump(() => main.IsDisposed, 5000));
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
				Helpers.Stop(server);
			}
		}
	}
}
