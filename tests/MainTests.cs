using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using Taskulon.Database;
using Taskulon5000;
using Xunit;

namespace Taskulon.Tests
{
	/// <summary>
	/// Taskulon5000 as Program starts it: the evaluation check on a fresh data folder, then Main.
	/// </summary>
	public class MainTests
	{
		/// <summary>
		/// Start uses a fresh data folder; StartIn keeps whatever _dataPath a test has already set.
		/// </summary>
		public static Main Start(params string[] args)
		{
			Program._dataPath = Helpers.TempDir();
			return StartIn(args);
		}

		public static Main StartIn(params string[] args)
		{
			// A data folder without evaluation.dat passes the check with the full 30 days left.
			Assert.True(Program.CheckEvaluation());
			Assert.Equal(30, Program.evalDaysLeft);
			Main main = new Main(args);
			// Every modal dialog during startup is answered No. The pump waits until the
			// evaluation dialog has been seen.
			using (Dialogs dialogs = new Dialogs(f => f.DialogResult = DialogResult.No))
			{
				main.Show();
				// Xvfb has no window manager to activate the window, so the first activation is raised here.
				typeof(Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, new object[] { EventArgs.Empty });
				Assert.True(Helpers.Pump(() => dialogs.Titles.Contains("Taskulon5000 Evaluation"), 3000));
			}
			return main;
		}

		/// <summary>
		/// Save prompts are answered No, so Exit discards changes and the window is disposed within
		/// 2 s.
		/// </summary>
		internal static void Exit(Main main)
		{
			using (new Dialogs(f => f.DialogResult = DialogResult.No))
			{
				Helpers.Click(main, "menu_File_Exit");
				Helpers.Pump(() => main.IsDisposed, 2000);
			}
		}

		/// <summary>
		/// Writes a list to a new file with a single priority, High with ID 1, plus whatever fill
		/// adds.
		/// </summary>
		static string WriteList(Action<Tasks> fill)
		{
			Tasks db = new Tasks();
			db.Priority.AddPriorityRow(1, "High", "Red", false);
			fill(db);
			string file = Path.Combine(Helpers.TempDir(), "list.tk5");
			db.WriteXml(file);
			return file;
		}

		static Tasks.TaskListRow AddTask(Tasks db, string id, Tasks.TaskListRow parent)
		{
			// A null parent makes a top-level task; the priority is left null.
			return db.TaskList.AddTaskListRow(id, parent, 0, DateTime.Now, "Task " + id, "", null, DateTime.Now, false, false, false, 2, 0f, false);
		}

		/// <summary>
		/// Implements IPlugin without being a Plugin: the start skips it.
		/// </summary>
		public class NoPlugin : global::Taskulon.PluginInterface.IPlugin
		{
			public string Title { get { return "NoPlugin"; } }
			public event global::Taskulon.PluginInterface.ForceTaskulonOpenTabEventHandler ForceTaskulonOpenTab;
			public event global::Taskulon.PluginInterface.ShowNotifyEventHandler ShowNotify;
			public event EventHandler ShutDown;
			public global::Taskulon.PluginInterface.PluginType Type { get { return global::Taskulon.PluginInterface.PluginType.MACRO_RUNONMENU; } }
			public object Options { get { return null; } }
			public RalneTor.IconMenuItem.MenuItem MenuItem { get { return null; } }
			public global::Taskulon.PluginInterface.MenuType MenuType { get { return global::Taskulon.PluginInterface.MenuType.MY_OWN_MENU; } }
			public global::Taskulon.PluginInterface.ITaskulon Taskulon { set { } }
			public Version Version { get; set; }
			public Form CreateForm() { return null; }
			public void RunMacro() { }
			public void StopMacro() { }
		}

		[Fact]
		public void StartReadsSettingsAndLoadsTheLastList()
		{
			string list = WriteList(db => AddTask(db, "a", null));
			Program._dataPath = Helpers.TempDir();
			// LastOpenFile points at the list, so the start loads it. With InitialDock 2 the
			// window is expected against the right edge at full working-area height.
			File.WriteAllText(Path.Combine(Program._dataPath, "settings.xml"), string.Format(
				"<settings><Taskulon><LastOpenFile value=\"{0}\" /><LastVersion value=\"1\" /><InitialDock value=\"2\" /></Taskulon></settings>", list));
			string noPlugin = Path.Combine(Helpers.Bin, "Plugins", "NoPlugin.dll");
			// The test assembly is copied in as a plugin so the start scans NoPlugin. It is
			// deleted even if the start fails, so later tests do not load it.
			File.Copy(typeof(NoPlugin).Assembly.Location, noPlugin, true);
			Main main;
			try
			{
				main = StartIn();
			}
			finally
			{
				File.Delete(noPlugin);
			}

			Assert.Equal("Task a", main.TasksDB.TaskList.FindByNodeID("a").Title);
			// The loaded list's single priority replaces the defaults.
			Assert.Equal("High", main.TasksDB.Priority.Rows.Cast<Tasks.PriorityRow>().Single().Title);
			Rectangle area = Screen.FromControl(main).WorkingArea;
			Assert.Equal(area.Right, main.Right);
			Assert.Equal(area.Height, main.Height);
			Menu.MenuItemCollection menus = Helpers.Field<MainMenu>(main, "mainMenu1").MenuItems;
			Assert.Same(Helpers.Field<MenuItem>(main, "menu_File"), menus[0]);
			Assert.Same(Helpers.Field<MenuItem>(main, "menu_Help"), menus[menus.Count - 1]);
			// The TipOfTheDay plugin is expected under File > Plugins.
			Assert.Contains("TipOfTheDay", Helpers.Field<MenuItem>(main, "menu_File_Plugins").MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Exit(main);
		}

		[Fact]
		public void NewAsksToSaveClearsTheListAndPutsBackDefaultPriorities()
		{
			string file = WriteList(db => AddTask(db, "a", null));
			Main main = Start(file);
			// The change makes the list dirty, so New asks to save; answering No discards the
			// change.
			main.TasksDB.TaskList.FindByNodeID("a").Title = "changed";
			using (Dialogs dialogs = new Dialogs(f => f.DialogResult = DialogResult.No))
			{
				Helpers.Click(main, "menu_File_New");
				Assert.Equal(new[] { "Taskulon5000 Open List" }, dialogs.Titles);
			}
			Assert.Empty(main.TasksDB.TaskList.Rows);
			// A new list gets the default priorities High, Normal and Low, with Normal as the
			// default.
			Assert.Equal(new[] { "High", "Normal", "Low" }, main.TasksDB.Priority.Rows.Cast<Tasks.PriorityRow>().Select(p => p.Title));
			Assert.True(main.TasksDB.Priority.Rows.Cast<Tasks.PriorityRow>().Single(p => p.Default).ID == (int)TaskPriority.Normal);
			Assert.Equal("TaskList", Helpers.Field<RalneTor.TabbedMDI.TabControl>(main, "tabbedMDI").TabPages[0].Text);

			// The new list has no file yet: its first Save asks for one and leaves the old file be.
			AddTask(main.TasksDB, "n", null);
			string other = Path.Combine(Helpers.TempDir(), "new.tk5");
			// The save dialog is a modal form here; accepting it takes this preset name.
			Helpers.Field<SaveFileDialog>(main, "saveFileDialog1").FileName = other;
			using (Dialogs dialogs = new Dialogs(f => f.AcceptButton.PerformClick()))
			{
				Helpers.Click(main, "menu_File_Save");
				// Exactly one dialog: the file prompt, and no save question first.
				Assert.Single(dialogs.Titles);
			}
			Tasks read = new Tasks();
			read.ReadXml(file);
			Assert.NotNull(read.TaskList.FindByNodeID("a"));
			read = new Tasks();
			read.ReadXml(other);
			Assert.NotNull(read.TaskList.FindByNodeID("n"));

			// Exit, Yes to save, the save dialog cancelled and the changes kept: the program stays.
			Helpers.Click(main, "menu_File_New");
			AddTask(main.TasksDB, "m", null);
			// Answers in order: Yes to save, Cancel in the save dialog, then No. The pump runs
			// until all three have been used.
			Queue<DialogResult> answers = new Queue<DialogResult>(new[] { DialogResult.Yes, DialogResult.Cancel, DialogResult.No });
			using (new Dialogs(f => f.DialogResult = answers.Dequeue()))
			{
				Helpers.Click(main, "menu_File_Exit");
				Helpers.Pump(() => answers.Count == 0, 3000);
			}
			Assert.False(main.IsDisposed);
			Exit(main);
		}

		[Fact]
		public void OpenConvertsAnOldFormatList()
		{
			OldTasksDB old = new OldTasksDB();
			OldTasksDB.PriorityRow prio = old.Priority.AddPriorityRow("Red", "Urgent", true);
			old.Tasks.AddTasksRow("o", null, "Old task", 0, 0, "", 0, false, "", "", 1, DateTime.Now, 0, "", DateTime.Now, prio, false, false, "", 0f);
			string file = Path.Combine(Helpers.TempDir(), "old.tk5");
			old.WriteXml(file);

			Main main = Start();
			main.SetSetting("Taskulon", "LastOpenFile", file);
			// The open dialog has an accept button and is accepted; the message that follows has
			// none and gets OK.
			using (Dialogs dialogs = new Dialogs(f => { if (f.AcceptButton != null) f.AcceptButton.PerformClick(); else f.DialogResult = DialogResult.OK; }))
			{
				Helpers.Click(main, "menu_File_Open");
				Assert.Equal(new[] { "Open Task List", "Taskulon5000" }, dialogs.Titles);
			}
			Assert.Equal("Old task", main.TasksDB.TaskList.FindByNodeID("o").Title);
			Exit(main);
		}

		[Fact]
		public void SaveWritesTheListAndSaveAsWritesANewFile()
		{
			string file = WriteList(db => AddTask(db, "a", null));
			Main main = Start(file);
			main.TasksDB.TaskList.FindByNodeID("a").Title = "saved";
			// With a known file, Save writes without asking and clears HasChanges.
			Helpers.Click(main, "menu_File_Save");
			Tasks read = new Tasks();
			read.ReadXml(file);
			Assert.Equal("saved", read.TaskList.FindByNodeID("a").Title);
			Assert.False(main.TasksDB.HasChanges());

			// Save As asks for a file even with nothing changed.
			string other = Path.Combine(Helpers.TempDir(), "other.tk5");
			Helpers.Field<SaveFileDialog>(main, "saveFileDialog1").FileName = other;
			using (new Dialogs(f => f.AcceptButton.PerformClick()))
				Helpers.Click(main, "menu_File_SaveAs");
			read = new Tasks();
			read.ReadXml(other);
			Assert.Equal("saved", read.TaskList.FindByNodeID("a").Title);
			// Save As moves LastOpenFile to the new file, so later saves go there.
			Assert.Equal(other, main.GetSetting("Taskulon", "LastOpenFile", ""));

			// Exit with Yes to save writes the list and leaves no reminder thread running.
			main.TasksDB.TaskList.FindByNodeID("a").DueDate = DateTime.Now.AddHours(1);
			using (new Dialogs(f => f.DialogResult = DialogResult.Yes))
			{
				Helpers.Click(main, "menu_File_Exit");
				Assert.True(Helpers.Pump(() => main.IsDisposed, 2000));
			}
			read = new Tasks();
			read.ReadXml(other);
			Assert.True(read.TaskList.FindByNodeID("a").DueDate > DateTime.Now);
			Assert.False(Helpers.Field<System.Threading.Thread>(main.Plugins.Single(p => p.Title == "Notifications"), "_notifyThread").IsAlive);
		}

		[Fact]
		public void DetailWindowWritesEditsAndWorkHistory()
		{
			Main main = Start(WriteList(db => AddTask(db, "a", null)));
			Tasks.TaskListRow row = main.TasksDB.TaskList.FindByNodeID("a");
			main.NewDetailWindow(row, false);
			// The detail window is found among the open forms by the row it edits.
			WhiteForm window = Application.OpenForms.OfType<WhiteForm>().Single(w => w.DBRow == row);
			Helpers.Field<TextBox>(window, "textBox_taskTitle").Text = "Renamed";
			Helpers.Field<TextBox>(window, "textBox_description").Text = "Details";
			Helpers.Field<TextBox>(window, "textBox_estHours").Text = "2.5";
			// Edits reach the row directly, with no Save step.
			Assert.Equal("Renamed", row.Title);
			Assert.Equal("Details", row.Description);
			Assert.Equal(2.5f, row.EstWorkHours);
			System.Reflection.MethodInfo keyPress = typeof(WhiteForm).GetMethod("textBox_estHours_KeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// Pairs of key and expected Handled: a digit and backspace pass, a letter and '.' are
			// refused.
			foreach (var key in new[] { Tuple.Create('7', false), Tuple.Create('x', true), Tuple.Create('.', true), Tuple.Create('\b', false) })
			{
				KeyPressEventArgs press = new KeyPressEventArgs(key.Item1);
				keyPress.Invoke(window, new object[] { null, press });
				Assert.Equal(key.Item2, press.Handled);
			}
			Helpers.Field<DateTimePicker>(window, "dateTimePicker_dueDate").Value = row.CreatedOn.AddDays(3);
			Assert.Equal(row.CreatedOn.AddDays(3), row.DueDate);
			Assert.True(Helpers.Field<Button>(window, "button_clearDueDate").Height >= 22);
			Helpers.Field<Button>(window, "button_clearDueDate").PerformClick();
			// Clearing the due date sets it back to CreatedOn.
			Assert.Equal(row.CreatedOn, row.DueDate);
			ComboBox priority = Helpers.Field<ComboBox>(window, "comboBox_priority");
			using (Dialogs editor = new Dialogs(f => AddAndRenamePriorities((EditPriorities)f)))
			{
				priority.SelectedItem = "(Edit Priorities)";
				Assert.Equal(new[] { "Edit Priorities" }, editor.Titles);
				// Choosing the entry opens the editor once. Dropping the list down afterwards must
				// not open it again.
				priority.DroppedDown = true;
				Helpers.Pump(() => false, 200);
				priority.DroppedDown = false;
				Assert.Single(editor.Titles);
			}
			// High was renamed to Top, and the new Urgent row is last, Purple and default. Combo
			// entries are Title.ID.
			Assert.Equal(new[] { "Top", "Urgent" }, main.TasksDB.Priority.Rows.Cast<Tasks.PriorityRow>().Select(p => p.Title));
			Tasks.PriorityRow urgent = main.TasksDB.Priority.Rows.Cast<Tasks.PriorityRow>().Last();
			Assert.Equal("Purple", urgent.ForeColor);
			Assert.True(urgent.Default);
			Assert.Contains("Urgent." + urgent.ID, priority.Items.Cast<string>());

			// Start, Pause and Stop set the status to 0, 1 and 2. Each asks for a description that
			// goes into the history row.
			var steps = new[] { Tuple.Create("toolStripButton_Start", 0), Tuple.Create("toolStripButton_Pause", 1), Tuple.Create("toolStripButton_Stop", 2) };
			foreach (var step in steps)
			{
				using (new Dialogs(f => { ((Interruption)f).description.Text = step.Item1; f.DialogResult = DialogResult.OK; }))
					Helpers.Field<ToolStripButton>(window, step.Item1).PerformClick();
				Assert.Equal(step.Item2, row.CurrentWorkStatus);
			}
			using (new Dialogs(f => f.DialogResult = DialogResult.OK))
				Helpers.Field<ToolStripButton>(window, "toolStripButton_Note").PerformClick();
			// A cancelled Start adds no history and leaves the status at 2.
			using (new Dialogs(f => f.DialogResult = DialogResult.Cancel))
				Helpers.Field<ToolStripButton>(window, "toolStripButton_Start").PerformClick();
			Assert.Equal(2, row.CurrentWorkStatus);
			// Start, Pause, Stop and Note each add one row, with types 0 to 3 in order.
			Assert.Equal(new[] { 0, 1, 2, 3 }, row.GetTaskHistoryRows().Select(h => h.Type));
			Assert.Equal("toolStripButton_Pause", row.GetTaskHistoryRows()[1].Description);

			// The window must have become visible before KillDetailWindows is called.
			Assert.True(Helpers.Pump(() => window.FormState == WhiteForm.WhiteFormStates.visible, 2000));
			main.KillDetailWindows();
			Assert.True(Helpers.Pump(() => window.IsDisposed, 2000));
			Exit(main);
		}

		/// <summary>
		/// Adds Urgent (Purple, default) and renames High to Top with Enter, as a user does with the keys.
		/// </summary>
		static void AddAndRenamePriorities(EditPriorities editor)
		{
			// ProcessDataGridViewKey is non-public; calling it makes Tab and Enter act as real key
			// presses in the grid.
			System.Reflection.MethodInfo keyMethod = typeof(DataGridView).GetMethod("ProcessDataGridViewKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Action<Keys> key = k => keyMethod.Invoke(editor.grid, new object[] { new KeyEventArgs(k) });
			// Text typed into the editing control is committed by the next key.
			Action<string> type = text => { editor.grid.BeginEdit(true); editor.grid.EditingControl.Text = text; };
			editor.Controls.OfType<Button>().Single(b => b.Text == "Add Priority").PerformClick();
			type("Urgent");
			key(Keys.Tab);
			type("Purple");
			key(Keys.Tab);
			// The cell reached after two Tabs is the default flag of the new row.
			editor.grid.CurrentCell.Value = true;
			editor.grid.CurrentCell = editor.grid.Rows[0].Cells[0];
			type("Top");
			key(Keys.Enter);
			key(Keys.Enter);
			editor.DialogResult = DialogResult.OK;
		}

		[Fact]
		public void OptionsOkSavesAndTellsPluginsWhileCancelRestores()
		{
			Main main = Start();
			List<string> heard = new List<string>();
			main.SettingChanged += (section, variable, val) => heard.Add(variable + "=" + val);
			// While Options is open, a change is not yet announced. OK announces it once and
			// writes settings.xml.
			using (new Dialogs(f => { main.SetSetting("Taskulon", "ShowMinimizeTip", "False"); Assert.Empty(heard); f.DialogResult = DialogResult.OK; }))
				Helpers.Click(main, "menu_File_Options");
			Assert.Equal(new[] { "ShowMinimizeTip=False" }, heard);
			XmlDocument saved = new XmlDocument();
			saved.Load(Path.Combine(Program._dataPath, "settings.xml"));
			Assert.Equal("False", saved.SelectSingleNode("/settings/Taskulon/ShowMinimizeTip/@value").Value);

			// Cancel restores the earlier value and announces nothing.
			using (new Dialogs(f => { main.SetSetting("Taskulon", "ShowMinimizeTip", "True"); f.DialogResult = DialogResult.Cancel; }))
				Helpers.Click(main, "menu_File_Options");
			Assert.Equal("False", main.GetSetting("Taskulon", "ShowMinimizeTip", "True"));
			Assert.Single(heard);
			Exit(main);
		}

		[Fact]
		public void CloseHidesToTrayAndExitSavesTheWindow()
		{
			Main main = Start();
			// Closing only hides the window to the tray; the tray menu shows it again.
			main.Close();
			Helpers.Pump(() => !main.Visible, 1000);
			Assert.False(main.Visible);
			Assert.False(main.IsDisposed);
			Helpers.Field<ToolStripMenuItem>(main, "showHideTaskulon5000ToolStripMenuItem").PerformClick();
			Helpers.Pump(() => main.Visible, 1000);
			Assert.True(main.Visible);

			// Exit through the tray saves the dock state, size and location.
			Helpers.Field<ToolStripMenuItem>(main, "exitToolStripMenuItem").PerformClick();
			Helpers.Pump(() => main.IsDisposed, 2000);
			XmlDocument saved = new XmlDocument();
			saved.Load(Path.Combine(Program._dataPath, "settings.xml"));
			Assert.Equal("0", saved.SelectSingleNode("/settings/Taskulon/InitialDock/@value").Value);
			Assert.NotNull(saved.SelectSingleNode("/settings/Taskulon/SizeMainWidth/@value"));
			Assert.NotNull(saved.SelectSingleNode("/settings/Taskulon/LocationMainX/@value"));
		}

		[Fact]
		public void HelpSaysTheFileIsMissingAndAboutShowsTheVersion()
		{
			Main main = Start();
			List<string> texts = new List<string>();
			using (Dialogs dialogs = new Dialogs(f => { texts.AddRange(f.Controls.Cast<Control>().Select(c => c.Text)); f.DialogResult = DialogResult.OK; }))
			{
				// No help file exists in the test folder, so Help shows an error; About shows the
				// assembly version.
				Helpers.Click(main, "menu_Help_Help");
				Helpers.Click(main, "menu_Help_About");
				Assert.Equal(new[] { "Taskulon5000 ERROR", "About Taskulon5000" }, dialogs.Titles);
			}
			Assert.Contains("Version " + typeof(Main).Assembly.GetName().Version, texts);
			Exit(main);
		}

		[Fact]
		public void AnEvaluationThatIsOverStopsTheStartUntilRegistered()
		{
			Program._dataPath = Helpers.TempDir();
			// An evaluation started 31 days ago is over. Cancelling the registration dialog fails
			// the check.
			File.WriteAllText(Path.Combine(Program._dataPath, "evaluation.dat"), DateTime.Now.AddDays(-31).ToString("o"));
			using (Dialogs dialogs = new Dialogs(f => f.DialogResult = DialogResult.Cancel))
			{
				Assert.False(Program.CheckEvaluation());
				Assert.Equal(new[] { "Taskulon5000 Registration" }, dialogs.Titles);
			}
			// 30 - 29.5 = 0.5 days remain, reported as 1 day left.
			File.WriteAllText(Path.Combine(Program._dataPath, "evaluation.dat"), DateTime.Now.AddDays(-29.5).ToString("o"));
			Assert.True(Program.CheckEvaluation());
			Assert.Equal(1, Program.evalDaysLeft);
		}

		[Fact]
		public void RegistrationRefusesAWrongOrEmptyCode()
		{
			Program._dataPath = Helpers.TempDir();
			// An empty code and a wrong code each give a registration message and no Yes result.
			// Neither writes a file to the data folder.
			foreach (string code in new[] { "", "ABCD-EFGH-IJKL-MNOP-QRST-UVWX" })
			{
				Registration registration = new Registration();
				registration.textBox_name.Text = "Some User";
				registration.textBox_code.Text = code;
				registration.Show();
				using (Dialogs dialogs = new Dialogs(f => f.DialogResult = DialogResult.OK))
				{
					registration.btn_Register.PerformClick();
					Assert.Equal(new[] { "Taskulon5000 Registration" }, dialogs.Titles);
				}
				Assert.NotEqual(DialogResult.Yes, registration.DialogResult);
			}
			Assert.Empty(Directory.GetFiles(Program._dataPath));
		}

		[Fact]
		public void AParentStaysCheckedOnlyWhileAllItsChildrenAre()
		{
			Main main = Start();
			Tasks.TaskListRow parent = AddTask(main.TasksDB, "p", null);
			Tasks.TaskListRow first = AddTask(main.TasksDB, "c1", parent);
			Tasks.TaskListRow second = AddTask(main.TasksDB, "c2", parent);

			first.Checked = true;
			// A parent cannot be checked while a child is unchecked. Once all children are checked
			// it stays checked, and unchecking any child unchecks it.
			parent.Checked = true;
			Assert.False(parent.Checked);
			second.Checked = true;
			parent.Checked = true;
			Assert.True(parent.Checked);
			first.Checked = false;
			Assert.False(parent.Checked);
			Exit(main);
		}
	}
}
