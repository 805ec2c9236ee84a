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
		[Fact]
		public void DueTaskPopsUpCheckedTaskDoesNotAndTurningOffStopsTheWorker()
		{
			Main main = MainTests.Start();
			List<string> shown = new List<string>();
			main.ShowNotifyEvent += (sender, e) => shown.Add(e.Title);
			IPlugin plugin = main.Plugins.Single(p => p.Title == "Notifications");
			main.SetSetting("Notifications", "TimePrior", "00:00:01");
			DateTime now = DateTime.Now;
			main.TasksDB.TaskList.AddTaskListRow("done", 0, now, "Already done", "", null, now.AddSeconds(3), true, false, false, 2, 0f, false);
			main.TasksDB.TaskList.AddTaskListRow("due", 1, now, "Pay the rent", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);

			Assert.True(Helpers.Pump(() => shown.Count > 0, 6000));
			Helpers.Pump(() => false, 500);
			Assert.Equal(new[] { "Pay the rent" }, shown);
			now = DateTime.Now;
			main.TasksDB.TaskList.AddTaskListRow("x", 2, now, "One", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);
			main.TasksDB.TaskList.AddTaskListRow("y", 3, now, "Two", "", null, now.AddSeconds(3), false, false, false, 2, 0f, false);
			Assert.True(Helpers.Pump(() => shown.Count > 1, 6000));
			Assert.Equal("MULTIPLE TASKS!", shown[1]);

			Thread worker = Helpers.Field<Thread>(plugin, "_notifyThread");
			main.SetSetting("Notifications", "ShowNotifications", "False");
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
			Program._dataPath = Helpers.TempDir();
			List<string> startTips = new List<string>();
			Assert.True(Program.CheckEvaluation());
			Main main = new Main(new string[0]);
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
			do
			{
				seen.Add(tip.Text);
				Helpers.Field<Button>(tips, "button_next").PerformClick();
			} while (tip.Text != first && seen.Count < 100);
			Assert.Equal(first, tip.Text);
			Assert.True(seen.Count > 1);
			Assert.Equal(seen.Count, seen.Distinct().Count());

			Helpers.Field<CheckBox>(tips, "checkBox_showAtStart").Checked = false;
			Assert.Equal("False", main.GetSetting("Taskulon", "DidYouKnow", "True"));
			Assert.Equal(PluginType.WINDOW_SHOWONMENU, plugin.Type);
			tips.Close();
			MainTests.Exit(main);
		}
	}

	public class PublishHTMLTests
	{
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
				Tasks.TaskListRow parent = main.TasksDB.TaskList.AddTaskListRow("p1", 0, now, "Parent <one>", "Top & level", null, now.AddDays(1), false, false, false, 2, 3.5f, false);
				main.TasksDB.TaskList.AddTaskListRow("c1", parent, 0, now, "Done child", "", null, now, true, false, false, 2, 0f, false);
				main.TasksDB.TaskList.AddTaskListRow("r2", 1, now, "Second root", "", null, now, false, false, false, 2, 0f, false);
				main.TasksDB.TaskHistory.AddTaskHistoryRow("p1", now, "began work", (int)Types.WorkStatus.WORKING);
				List<string> dialogs = new List<string>();

				Publish(main, "/site", port, dialogs);

				Assert.Empty(dialogs);
				string site = System.IO.Path.Combine(root, "site");
				Assert.Equal(new[] { "blank.html", "index.html", "list.html" }, System.IO.Directory.GetFiles(site).Select(System.IO.Path.GetFileName).OrderBy(n => n));
				Assert.Equal(new[] { "01.gif", "02.gif", "03.gif", "04.gif" }, System.IO.Directory.GetFiles(System.IO.Path.Combine(site, "images")).Select(System.IO.Path.GetFileName).OrderBy(n => n));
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
				Publish(main, "/no/such/place", port, dialogs);
				Assert.Equal(new[] { "Taskulon5000" }, dialogs);
				Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(root, "no")));
				Assert.Equal(new[] { "site" }, System.IO.Directory.GetDirectories(root).Select(System.IO.Path.GetFileName));
				MainTests.Exit(main);
			}
			finally
			{
				Helpers.Stop(server);
			}
		}
	}
}
