/*
 * Runs the notification worker's loop. Each round it sleeps until the next task's lead time or
 * until PulseNotify signals, raises ShowNotify when a wait ran its full time, and then picks the
 * next task from its copied TaskList. The plugin sets KEEP_RUNNING and TaskList before the thread
 * starts and uses PulseNotify to wake it. The loop ends when notifications are off, the flag is
 * cleared, or no task is left to wait for.
 */
using System;
using Taskulon.PluginInterface;

namespace Taskulon.Notifications {
	using System.Threading;
	using System.Drawing;
	using System.Data;
	
	class Notifier {
		ITaskulon _taskulon;
		NotificationsPlugin.Prefrences _prefrences;
		Plugin _plugin;
		/// <summary>
		/// Read by the worker each round; cleared by the plugin to stop it, or by the worker itself
		/// when nothing is left.
		/// </summary>
		internal bool KEEP_RUNNING;
		internal DataTable TaskList;
		/// <summary>
		/// Each Set wakes one wait and then resets; a Set made while the thread is not waiting is
		/// kept for its next wait.
		/// </summary>
		AutoResetEvent autoEvent;
		
        internal Notifier(ITaskulon taskulon, NotificationsPlugin.Prefrences prefrences, Plugin plugin) {
			_taskulon = taskulon;
			_prefrences = prefrences;
			_plugin = plugin;
			autoEvent = new AutoResetEvent(false);
		}
		
		internal void PulseNotify() {
			autoEvent.Set();
		}
		
		internal void NotifyThread() {
			// The empty title means no pop-up if this first wait times out.
			NotifyObject notify = new NotifyObject(TimeSpan.Parse("00:10:00"), "", "");
			while (KEEP_RUNNING) {
				// A wait is at most Int32.MaxValue milliseconds (about 24.8 days); a longer one waits
				// that long and shows nothing, and the next round waits for the rest.
				bool capped = notify.Time.TotalMilliseconds > Int32.MaxValue;
				bool signaled = autoEvent.WaitOne(capped ? TimeSpan.FromMilliseconds(Int32.MaxValue) : notify.Time, false);
				// A pulse or a capped wait ends without a pop-up; only a full wait for a chosen
				// task shows one.
				if (!signaled && !capped && notify.Title != "" && notify.Desc != "") {
					ShowNotifyEventArgs e = new ShowNotifyEventArgs(notify.Title, new Rectangle(100, 4, 120, 20), notify.Desc, new Rectangle(78, 26, 166, 48), 50, 5000, 50, false, Taskulon.Notifications.Resources.PopupNotification, Taskulon.Notifications.Resources.PopupNotification.GetPixel(0, 0));
					OnShowNotify(e);
				}
				// An empty title means no later unchecked task, so the worker ends until the
				// plugin starts a new one.
				if (_prefrences.ShowNotifications && KEEP_RUNNING) {
					notify = RunNotify();
					if (notify.Title == "") {
						KEEP_RUNNING = false;
					}
				} else {
					KEEP_RUNNING = false;
				}
			}
		}
		
		NotifyObject RunNotify() {
			// The round-trip format keeps the fractions of a second, so a task whose pop-up has just
			// shown is not picked again with a negative wait.
			Taskulon.Database.Tasks.TaskListRow[] tasks = (Taskulon.Database.Tasks.TaskListRow[])TaskList.Select("DueDate > '" + DateTime.Now.Add(_prefrences.TimePrior).ToString("o") + "' AND Checked=false", "DueDate ASC");
			if (tasks.GetLength(0) > 0) {
				TimeSpan time = tasks[0].DueDate.Subtract(_prefrences.TimePrior) - DateTime.Now;
				string title = "";
				string desc = "";
				// Only the first two rows are compared; if they share the exact due time, one
				// general pop-up covers them.
				if (tasks.GetLength(0) > 1 && tasks[0].DueDate == tasks[1].DueDate) {
					title = "MULTIPLE TASKS!";
					desc = "You have multiple tasks due.";
				} else {
					title = tasks[0].Title;
					desc = String.Format("{0} is due.", title);
				}
				return new NotifyObject(time, title, desc);
			} else {
				// Zero time with an empty title tells the loop there is nothing to wait for.
				return new NotifyObject(TimeSpan.Zero, "", "");
			}
		}
		
		internal struct NotifyObject {
			TimeSpan _time;
			public TimeSpan Time { get { return _time; } }
			
			string _title;
			public string Title { get { return _title; } }
			
			string _desc;
			public string Desc { get { return _desc; } }
			
			internal NotifyObject(TimeSpan time, string title, string desc) {
				_time = time;
				_title = title;
				_desc = desc;
			}
		}
		
		#region Events
		public event ShowNotifyEventHandler ShowNotify;
		/// <summary>
		/// Raised on the worker thread, so handlers run there.
		/// </summary>
		void OnShowNotify(ShowNotifyEventArgs e) {
			if (ShowNotify != null)
				ShowNotify(this, e);
		}
		#endregion
	}
}
