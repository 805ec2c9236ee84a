using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Taskulon.Database;
using Taskulon.PluginInterface;
using Taskulon5000;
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
}
