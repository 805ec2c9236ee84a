/*
 * Runs a background thread that raises a pop-up notification shortly before the next unchecked
 * task is due, and passes it on to the host through ShowNotify. Setting the Taskulon property
 * builds the preferences and the Notifier and subscribes to setting and task-list changes, so it
 * must happen before RunMacro or StopMacro. Each relevant change stops the worker and, when
 * notifications are on, starts a new one on a fresh copy of the task list. Preferences are read
 * from the host's settings on each access.
 */
using System;
using Taskulon.PluginInterface;
using System.Threading;
using System.ComponentModel;
using System.Data;

namespace Taskulon.Notifications {
	/// <summary>
	/// Taskulon 5000 Notification Plugin
	/// </summary>
	public class NotificationsPlugin : Plugin {
		ITaskulon _taskulon;
		Prefrences _prefrences;
		Notifier _notifier;
		Thread _notifyThread;
		
		public NotificationsPlugin() {
		}
		
		public override string Title {
			get { return "Notifications"; }
		}
		
		/// <summary>
		/// StopMacro runs first and joins any worker that is still waiting, so the old thread has
		/// ended before the copy and the flag are replaced.
		/// </summary>
		public override void RunMacro() {
			if (_prefrences.ShowNotifications) {
				StopMacro();
				// The worker reads a copy taken here, on the thread that changes the list, as the
				// list is not safe to read from two threads; every change restarts it with a new copy.
				_notifier.TaskList = _taskulon.TasksDB.TaskList.Copy();
				_notifier.KEEP_RUNNING = true;
				_notifyThread = new Thread(_notifier.NotifyThread);
				_notifyThread.Name = "Taskulon5000 Notify Thread " + _notifyThread.ManagedThreadId.ToString();
				// The pulse ends the first ten-minute wait at once. A signaled wait shows nothing,
				// so the worker goes straight to picking its first task.
				_notifyThread.Start();
				//run it the first time.
				_notifier.PulseNotify();
			}
		}

		/// <summary>
		/// Clearing the flag and then pulsing wakes the waiting worker without a pop-up. It then
		/// sees the flag and leaves its loop, and Join blocks the caller until it has. Without the
		/// pulse, Join would wait out the current delay.
		/// </summary>
		public override void StopMacro() {
			_notifier.KEEP_RUNNING = false;
			if (_notifyThread != null) {
				// Only a live thread is woken and joined; one that has not started or has already
				// left its loop needs neither.
				if (_notifyThread.ThreadState == System.Threading.ThreadState.Running || _notifyThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin) {
					_notifier.PulseNotify();
					_notifyThread.Join();
				}
			}
		}
		
		public override PluginType Type {
			get {return PluginType.MACRO_RUNDONTSHOW; }
		}
		
		public override event ShowNotifyEventHandler ShowNotify;

		/// <summary>
		/// Row changes and deletions both restart the worker. ShowNotify is passed on from the
		/// worker thread, so host handlers run there.
		/// </summary>
		public override ITaskulon Taskulon {
			set {
				_taskulon = value;
				_prefrences = new Prefrences(_taskulon);
				_notifier = new Notifier(_taskulon, _prefrences, this);
				_notifier.ShowNotify += new ShowNotifyEventHandler(_notifier_ShowNotify);
				_taskulon.SettingChanged += new SettingChangedDelegate(SettingChanged);
				_taskulon.TasksDB.TaskList.RowChanged += new DataRowChangeEventHandler(TaskList_RowChanged);
				_taskulon.TasksDB.TaskList.RowDeleted += new DataRowChangeEventHandler(TaskList_RowDeleted);
			}
		}

		void _notifier_ShowNotify(object sender, ShowNotifyEventArgs e) {
			if (ShowNotify != null)
				ShowNotify(sender, e);
		}

		#region Event Handlers
		/// <summary>
		/// Only the Notifications section is handled. bool.Parse accepts only "True" or "False" (in
		/// any case) and throws otherwise. A new TimePrior restarts the worker so that the next
		/// wait uses the new lead time.
		/// </summary>
		void SettingChanged(string section, string variable, string val) {
			if (section == "Notifications") {
				switch (variable) {
					case "ShowNotifications":
						bool val_bool = bool.Parse(val);
						if (val_bool == false) {
							StopMacro();
							break;
						} else if (val_bool == true)
							RunMacro();
						break;
					case "TimePrior":
						if (_prefrences.ShowNotifications == true)
							RunMacro();
						break;
				}
			}
		}

		void TaskList_RowDeleted(object sender, DataRowChangeEventArgs e) {
			if (_prefrences.ShowNotifications == true)
				RunMacro();
		}

		/// <summary>
		/// Added or edited tasks restart the worker, because it reads only the copy taken when it
		/// started.
		/// </summary>
		void TaskList_RowChanged(object sender, DataRowChangeEventArgs e) {
			if (_prefrences.ShowNotifications == true)
				RunMacro();
		}
		#endregion
		
		public override object Options { get { return _prefrences; } }
		
		/// <summary>
		/// Holds only the host reference, so every copy of this struct, including the one Notifier
		/// keeps, reads and writes the same stored settings.
		/// </summary>
		public struct Prefrences {
			ITaskulon _taskulon;

			public Prefrences(ITaskulon taskulon) {
				_taskulon = taskulon;
			}
			
			[Category("Notifications"),
			Description("Displays a pop-up notification when tasks are due."),
			DisplayName("Display Notifications"),
			Browsable(true), DefaultValue(true)]
			public bool ShowNotifications {
				// A missing setting reads as "True"; a stored value that is not a boolean string
				// makes bool.Parse throw.
				get { return bool.Parse(_taskulon.GetSetting("Notifications", "ShowNotifications", "True")); }
				set { _taskulon.SetSetting("Notifications", "ShowNotifications", value.ToString()); }
			}
			
			[Category("Notifications"),
			Description("The amount of time prior to a task being due that a notification will pop-up.\nThis time is in Hours:Minutes:Seconds. You should not go over 23:59:59"),
			DisplayName("Time before due"),
			Browsable(true), DefaultValue("00:00:10")]
			public TimeSpan TimePrior {
				get {
					// A missing setting gives ten seconds. The setter's TimeSpan.ToString output,
					// such as "1.02:00:00" for more than a day, parses back to the same value.
					return TimeSpan.Parse(_taskulon.GetSetting("Notifications", "TimePrior", "00:00:10"));
				}
				set {
					_taskulon.SetSetting("Notifications", "TimePrior", value.ToString());
				}
			}
		}
	}
}
