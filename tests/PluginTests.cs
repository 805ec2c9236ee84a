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
}
