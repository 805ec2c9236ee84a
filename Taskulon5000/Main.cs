/*
 * Main window of a task-list program built on an AppBar form. It keeps settings in an XML document
 * behind a cache and loads plugin DLLs that appear as tabs, modal windows, menu items or macros.
 * It also owns one task database that is read from and written to .tk5 files. The constructor runs
 * designer setup, then myInitializeComponent, which loads settings, wires events and applies the
 * saved size, location and dock. Load then reads the database before creating plugins. Closing
 * either hides the window to the tray or prompts to save, then saves settings, closes tabs and
 * stops macros.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Xml;
using System.Runtime.Remoting.Messaging;
using System.Drawing.Design;

using Taskulon.Database;
using Taskulon.PluginInterface;
using RalneTor;
using RalneTor.IconMenuItem;
using RalneTor.Notification;
using RalneTor.SimpleForm;
using RalneTor.Common;
using Form = System.Windows.Forms.Form;

namespace Taskulon5000
{
	/// <summary>
	/// Host form for plugins. Plugins and the Prefrences struct reach settings, the task database
	/// and the plugin list through the ITaskulon interfaces it implements.
	/// </summary>
	public class Main : RalneTor.AppBar.Form, ITaskulon, ITaskulonInterface, ITaskulonSettings
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private RalneTor.TabbedMDI.TabControl tabbedMDI;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private RalneTor.IconMenuItem.MenuItem menu_File;
		private RalneTor.IconMenuItem.MenuItem menu_File_New;
		private RalneTor.IconMenuItem.MenuItem menu_File_Open;
		private System.Windows.Forms.MenuItem menu_FileSep1;
		private RalneTor.IconMenuItem.MenuItem menu_File_Save;
		private RalneTor.IconMenuItem.MenuItem menu_File_SaveAs;
		private System.Windows.Forms.MenuItem menu_FileSep2;
		private RalneTor.IconMenuItem.MenuItem menu_File_ExportAs;
		private RalneTor.IconMenuItem.MenuItem menu_File_Options;
		private RalneTor.IconMenuItem.MenuItem menu_File_Plugins;
		private System.Windows.Forms.MenuItem menu_FileSep3;
		private RalneTor.IconMenuItem.MenuItem menu_File_Exit;
		private RalneTor.IconMenuItem.MenuItem menu_Help;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenuStrip contextMenuNotifyIcon;
		private System.Windows.Forms.ToolStripMenuItem showHideTaskulon5000ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.MenuItem menu_Help_Help;
		private System.Windows.Forms.MenuItem menu_Help_RegLine;

		private System.Windows.Forms.MenuItem menu_Help_Register;
		private System.Windows.Forms.MenuItem menu_Help_About;

		/// <summary>
		/// One setting write made while the Options dialog is open. These are replayed to
		/// SettingChanged only when the dialog closes with OK.
		/// </summary>
		struct SettingChange {
			public string Section;
			public string Variable;
			public string Value;
			public SettingChange(string section, string variable, string value) {
				this.Section = section;
				this.Variable = variable;
				this.Value = value;
			}
		}

		/// <summary>
		/// Typed view over the Taskulon settings section. Every property reads or writes through
		/// GetSetting and SetSetting on each access, so the struct keeps no values itself. Copies
		/// behave the same because its only field is a reference. The Browsable, Category and
		/// DisplayName attributes decide what a property grid shows.
		/// </summary>
		struct Prefrences {
			private ITaskulon _taskulon;
			public Prefrences(ITaskulon taskulon) {
				_taskulon = taskulon;
			}

			[Browsable(false), Editor(typeof(PathEditor), typeof(UITypeEditor)), Category("Taskulon Internal Settings"), Description("Last Opened/Saved file.")]
			public string LastOpenFile {
				get {
					// An empty string means no file. SaveFile and LoadDataBase both rely on that.
					return _taskulon.GetSetting("Taskulon", "LastOpenFile", "");
				}
				set {
					_taskulon.SetSetting("Taskulon", "LastOpenFile", value);
				}
			}

			[Browsable(false), Category("Taskulon Internal Settings"), Description("Location of form the last time Taskulon5000 was closed.")]
			public Point LocationMain {
				get {
					// With nothing stored, the default is the form's current position, so the
					// designer location is kept. Stored text that is not an integer makes
					// int.Parse throw.
					return new Point(
						int.Parse(_taskulon.GetSetting("Taskulon", "LocationMainX", ((System.Windows.Forms.Form)_taskulon).Location.X.ToString())),
						int.Parse(_taskulon.GetSetting("Taskulon", "LocationMainY", ((System.Windows.Forms.Form)_taskulon).Location.Y.ToString()))
					);
				}
				set {
					_taskulon.SetSetting("Taskulon", "LocationMainX", value.X.ToString());
					_taskulon.SetSetting("Taskulon", "LocationMainY", value.Y.ToString());
				}
			}

			[Browsable(false), Category("Taskulon Internal Settings"), Description("Size of form the last time Taskulon5000 was not docked.")]
			public Size SizeMain {
				get {
					// Defaults to the current form size when nothing is stored, in the same way
					// LocationMain does.
					return new Size(
						int.Parse(_taskulon.GetSetting("Taskulon", "SizeMainWidth", ((System.Windows.Forms.Form)_taskulon).Width.ToString())),
						int.Parse(_taskulon.GetSetting("Taskulon", "SizeMainHeight", ((System.Windows.Forms.Form)_taskulon).Height.ToString()))
					);
				}
				set {
					_taskulon.SetSetting("Taskulon", "SizeMainWidth", value.Width.ToString());
					_taskulon.SetSetting("Taskulon", "SizeMainHeight", value.Height.ToString());
				}
			}

			[Browsable(false), Category("Taskulon Internal Settings"), Description("System flag of where to dock on startup.")]
			public ABE_FLAGS InitialDock {
				get {
					// Stored as integer text and read back through an unchecked sbyte cast, so
					// only values from -128 to 127 round-trip; for example 200 comes back as -56.
					// The default is LEFT.
					return (ABE_FLAGS)(sbyte)int.Parse(_taskulon.GetSetting("Taskulon", "InitialDock", ((int)ABE_FLAGS.LEFT).ToString()));
				}
				set {
					_taskulon.SetSetting("Taskulon", "InitialDock", ((int)value).ToString());
				}
			}

			[Category("Taskulon Settings"), Description("Clicking on the close box minimizes Taskulon5000 to the System Tray when True."), DefaultValue(true), Browsable(true), DisplayName("Minimize To Tray")]
			public bool MinimizeToTray {
				get {
					return bool.Parse(_taskulon.GetSetting("Taskulon", "MinimizeToTray", "True"));
				}
				set {
					// Turning this off while ShowInTaskbar is off switches ShowInTaskbar back on.
					// The nested setter then gets true, so the two setters never recurse into each
					// other.
					if (!value && !ShowInTaskbar) {
						ShowInTaskbar = true;
					}
					_taskulon.SetSetting("Taskulon", "MinimizeToTray", value.ToString());
				}
			}

			[Category("Taskulon Settings"), Description("When false, taskulon will only show in the system tray (requires minimize to tray)"), DefaultValue(true), Browsable(true), DisplayName("Show in Task Bar?")]
			public bool ShowInTaskbar {
				get {
					return bool.Parse(_taskulon.GetSetting("Taskulon", "ShowInTaskbar", "True"));
				}
				set {
					// Mirror of the MinimizeToTray rule, so the window is never both without a
					// taskbar button and without minimize-to-tray.
					if (!value && !MinimizeToTray) {
						MinimizeToTray = true;
					}
					_taskulon.SetSetting("Taskulon", "ShowInTaskbar", value.ToString());
				}
			}

			[Category("Taskulon Settings"), Description("Set this to True if you no longer wish to see the balloon tip when Taskulon5000 is minimized."), DefaultValue(true), Browsable(true), DisplayName("Show Minimize Tip?")]
			public bool ShowMinimizeTip {
				get {
					return bool.Parse(_taskulon.GetSetting("Taskulon", "ShowMinimizeTip", "True"));
				}
				set {
					_taskulon.SetSetting("Taskulon", "ShowMinimizeTip", value.ToString());
				}
			}
			
			[Category("Taskulon Settings"), Description("Shows the Did You Know? tips on Start-up when set to True."), DefaultValue(true), Browsable(true), DisplayName("Did You Know?")]
			public bool DidYouKnow {
				get {
					return bool.Parse(_taskulon.GetSetting("Taskulon", "DidYouKnow", "True"));
				}
				set {
					_taskulon.SetSetting("Taskulon", "DidYouKnow", value.ToString());
				}
			}

			[Browsable(false)]
			public string LastVersion {
				get {
					// Stays empty until frmMain_Load stores the running version.
					return _taskulon.GetSetting("Taskulon", "LastVersion", "");
				}
				set {
					_taskulon.SetSetting("Taskulon", "LastVersion", value);
				}
			}
		}

		/// <summary>
		/// Read from the executable's assembly name, not from the calling assembly.
		/// </summary>
		private Version _version;
		/// <summary>
		/// Set by ShouldClose so FormClosing really closes instead of hiding to the tray. It is
		/// reset when the save prompt cancels the close.
		/// </summary>
		private bool _shouldClose = false;
		/// <summary>
		/// Both events are raised through BeginInvoke from plugin handlers, so the work runs on the
		/// UI thread.
		/// </summary>
		public event EventHandler ShouldCloseEvent;
		public event ShowNotifyEventHandler ShowNotifyEvent;
		/// <summary>
		/// Stays null until LoadPlugins runs from Load. The Plugins property returns this array.
		/// </summary>
		private Plugin[] _plugins;
		private Tasks _tasksDB;
		/// <summary>
		/// Holds at most one WhiteForm, because NewDetailWindow clears the list before adding.
		/// </summary>
		private ArrayList _detailWindows;
		/// <summary>
		/// Keyed by "section.variable". Defaults that were returned are cached as well.
		/// </summary>
		private Hashtable _settingsCache;
		private XmlDocument _settings;
		/// <summary>
		/// Not null only while the Options dialog is open. It then holds the untouched settings
		/// document for rollback.
		/// </summary>
		private XmlDocument _tempSettings;
		private ArrayList _recentChanges;
		private SettingChangedDelegate _settingChanged;
		private Prefrences _prefrences;

		public Main(string[] args)
		{
			// The constructor runs after InitializeComponent. A first argument naming an existing
			// file becomes LastOpenFile, which Load then reads. That assignment comes last because
			// _prefrences and _settings only exist after myInitializeComponent.
			_version = AssemblyName.GetAssemblyName(Application.ExecutablePath).Version;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			myInitializeComponent();
			if(args.Length > 0 && File.Exists(args[0])) {
				_prefrences.LastOpenFile = args[0];
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The tray icon is disposed whatever the disposing flag, and any exception there is
			// ignored.
			try {
				notifyIcon1.Dispose();
			}
			catch(Exception){}
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Order matters here. _prefrences and _settings are created first because later steps read
		/// preferences, and a missing settings.xml starts as an empty settings root. _detailWindows
		/// must exist before Size and Location are assigned, since those raise SizeChanged and
		/// Move, whose handlers walk that list.
		/// </summary>
		private void myInitializeComponent() {
			_prefrences = new Prefrences(this);

			_settingsCache = new Hashtable();

			_settings = new XmlDocument();
			_recentChanges = new ArrayList();


			if(File.Exists(Program._dataPath + @"\settings.xml")) {
				_settings.Load(Program._dataPath + @"\settings.xml");
			}
			else {
				_settings.AppendChild(_settings.CreateElement("settings"));
			}

			menu_File.Icon = new Icon(Taskulon5000.Properties.Resources.Taskulon, 16, 16);
			menu_File_Options.Icon = Taskulon5000.Properties.Resources.options;
			menu_File_Save.Icon = Taskulon5000.Properties.Resources.save;
			menu_File_New.Icon = Taskulon5000.Properties.Resources.newTask;
			menu_File_Open.Icon = Taskulon5000.Properties.Resources.open;
			menu_Help.Icon = Taskulon5000.Properties.Resources.Help;


			//------------
			// Sets up event handlers
			//------------
			menu_File_New.Click +=new EventHandler(menu_File_New_Click);
			menu_File_Open.Click +=new EventHandler(menu_File_Open_Click);
			menu_File_Save.Click +=new EventHandler(menu_File_Save_Click);
			menu_File_SaveAs.Click +=new EventHandler(menu_File_SaveAs_Click);
			menu_File_Exit.Click +=new EventHandler(menu_File_Exit_Click);
			menu_File_Options.Click +=new EventHandler(menu_File_Options_Click);

			menu_Help_Help.Click +=new EventHandler(menu_Help_Help_Click);
			menu_Help_Register.Click +=new EventHandler(menu_Help_Register_Click);
			menu_Help_About.Click +=new EventHandler(menu_Help_About_Click);

			showHideTaskulon5000ToolStripMenuItem.Click +=new EventHandler(showHideTaskulon5000ToolStripMenuItem_Click);
			exitToolStripMenuItem.Click +=new EventHandler(exitToolStripMenuItem_Click);

			tabbedMDI.ClosePressed +=new EventHandler(tabbedMDI_ClosePressed);
			tabbedMDI.SelectionChanging +=new EventHandler(tabbedMDI_SelectionChanging);
			tabbedMDI.SelectionChanged +=new EventHandler(tabbedMDI_SelectionChanged);
			this.FormClosing +=new FormClosingEventHandler(frmMain_FormClosing);
			this.Load +=new EventHandler(frmMain_Load);
			this.Activated +=new EventHandler(Main_Activated);
			this.Move +=new EventHandler(frmMain_Move);
			this.SizeChanged +=new EventHandler(frmMain_SizeChanged);

			ShowNotifyEvent +=new ShowNotifyEventHandler(Main_ShowNotifyEvent);
			ShouldCloseEvent +=new EventHandler(Main_ShouldCloseEvent);

			_detailWindows = new ArrayList();
			_tasksDB = new Tasks();
			_tasksDB.TaskList.ColumnChanged +=new DataColumnChangeEventHandler(TaskList_ColumnChanged);
			notifyIcon1.Icon = Taskulon5000.Properties.Resources.Taskulon;
			this.Icon = Taskulon5000.Properties.Resources.Taskulon;

			this.Size = _prefrences.SizeMain;
			this.Location = _prefrences.LocationMain;
			this.InitialDock = _prefrences.InitialDock;
			this.ShowInTaskbar = _prefrences.ShowInTaskbar;
		}
		#region Component Designer generated code

		/// <summary>
		/// Designer layout. Apart from the tray double-click, handlers are wired in
		/// myInitializeComponent. The File menu order set here is what LoadPlugins inserts around.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.tabbedMDI = new RalneTor.TabbedMDI.TabControl();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menu_File = new RalneTor.IconMenuItem.MenuItem();
			this.menu_File_New = new RalneTor.IconMenuItem.MenuItem();
			this.menu_File_Open = new RalneTor.IconMenuItem.MenuItem();
			this.menu_FileSep1 = new System.Windows.Forms.MenuItem();
			this.menu_File_Save = new RalneTor.IconMenuItem.MenuItem();
			this.menu_File_SaveAs = new RalneTor.IconMenuItem.MenuItem();
			this.menu_FileSep2 = new System.Windows.Forms.MenuItem();
			this.menu_File_ExportAs = new RalneTor.IconMenuItem.MenuItem();
			this.menu_File_Options = new RalneTor.IconMenuItem.MenuItem();
			this.menu_File_Plugins = new RalneTor.IconMenuItem.MenuItem();
			this.menu_FileSep3 = new System.Windows.Forms.MenuItem();
			this.menu_File_Exit = new RalneTor.IconMenuItem.MenuItem();
			this.menu_Help = new RalneTor.IconMenuItem.MenuItem();
			this.menu_Help_Register = new System.Windows.Forms.MenuItem();
			this.menu_Help_RegLine = new System.Windows.Forms.MenuItem();
			this.menu_Help_Help = new System.Windows.Forms.MenuItem();
			this.menu_Help_About = new System.Windows.Forms.MenuItem();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.showHideTaskulon5000ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.contextMenuNotifyIcon.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.tabbedMDI);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(157, 274);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			this.toolStripContainer1.Size = new System.Drawing.Size(157, 299);
			this.toolStripContainer1.TabIndex = 1;
			this.toolStripContainer1.Text = "toolStripContainer1";
			// 
			// tabbedMDI
			// 
			this.tabbedMDI.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabbedMDI.IDEPixelArea = true;
			this.tabbedMDI.IDEPixelBorder = false;
			this.tabbedMDI.Location = new System.Drawing.Point(0, 0);
			this.tabbedMDI.Name = "tabbedMDI";
			this.tabbedMDI.Size = new System.Drawing.Size(157, 274);
			this.tabbedMDI.TabIndex = 0;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "*.tk5";
			this.openFileDialog1.Filter = "Taskulon Task List|*.tk5";
			this.openFileDialog1.Title = "Open Task List";
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "*.tk5";
			this.saveFileDialog1.Filter = "Taskulon Task List|*.tk5";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_File,
            this.menu_Help});
			// 
			// menu_File
			// 
			this.menu_File.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File.Icon = null;
			this.menu_File.Index = 0;
			this.menu_File.IsTopItem = true;
			this.menu_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_File_New,
            this.menu_File_Open,
            this.menu_FileSep1,
            this.menu_File_Save,
            this.menu_File_SaveAs,
            this.menu_FileSep2,
            this.menu_File_ExportAs,
            this.menu_File_Options,
            this.menu_File_Plugins,
            this.menu_FileSep3,
            this.menu_File_Exit});
			this.menu_File.OwnerDraw = true;
			this.menu_File.Text = "X";
			// 
			// menu_File_New
			// 
			this.menu_File_New.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_New.Icon = null;
			this.menu_File_New.Index = 0;
			this.menu_File_New.IsTopItem = false;
			this.menu_File_New.OwnerDraw = true;
			this.menu_File_New.Text = "New Task List";
			// 
			// menu_File_Open
			// 
			this.menu_File_Open.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_Open.Icon = null;
			this.menu_File_Open.Index = 1;
			this.menu_File_Open.IsTopItem = false;
			this.menu_File_Open.OwnerDraw = true;
			this.menu_File_Open.Text = "Open";
			// 
			// menu_FileSep1
			// 
			this.menu_FileSep1.Index = 2;
			this.menu_FileSep1.Text = "-";
			// 
			// menu_File_Save
			// 
			this.menu_File_Save.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_Save.Icon = null;
			this.menu_File_Save.Index = 3;
			this.menu_File_Save.IsTopItem = false;
			this.menu_File_Save.OwnerDraw = true;
			this.menu_File_Save.Text = "Save";
			// 
			// menu_File_SaveAs
			// 
			this.menu_File_SaveAs.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_SaveAs.Icon = null;
			this.menu_File_SaveAs.Index = 4;
			this.menu_File_SaveAs.IsTopItem = false;
			this.menu_File_SaveAs.OwnerDraw = true;
			this.menu_File_SaveAs.Text = "Save As";
			// 
			// menu_FileSep2
			// 
			this.menu_FileSep2.Index = 5;
			this.menu_FileSep2.Text = "-";
			// 
			// menu_File_ExportAs
			// 
			this.menu_File_ExportAs.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_ExportAs.Icon = null;
			this.menu_File_ExportAs.Index = 6;
			this.menu_File_ExportAs.IsTopItem = false;
			this.menu_File_ExportAs.OwnerDraw = true;
			this.menu_File_ExportAs.Text = "Export As";
			// 
			// menu_File_Options
			// 
			this.menu_File_Options.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_Options.Icon = null;
			this.menu_File_Options.Index = 7;
			this.menu_File_Options.IsTopItem = false;
			this.menu_File_Options.OwnerDraw = true;
			this.menu_File_Options.Text = "Options";
			// 
			// menu_File_Plugins
			// 
			this.menu_File_Plugins.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_Plugins.Icon = null;
			this.menu_File_Plugins.Index = 8;
			this.menu_File_Plugins.IsTopItem = false;
			this.menu_File_Plugins.OwnerDraw = true;
			this.menu_File_Plugins.Text = "Plugins";
			// 
			// menu_FileSep3
			// 
			this.menu_FileSep3.Index = 9;
			this.menu_FileSep3.Text = "-";
			// 
			// menu_File_Exit
			// 
			this.menu_File_Exit.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_File_Exit.Icon = null;
			this.menu_File_Exit.Index = 10;
			this.menu_File_Exit.IsTopItem = false;
			this.menu_File_Exit.OwnerDraw = true;
			this.menu_File_Exit.Text = "Exit";
			// 
			// menu_Help
			// 
			this.menu_Help.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.menu_Help.Icon = null;
			this.menu_Help.Index = 1;
			this.menu_Help.IsTopItem = true;
			this.menu_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_Help_Register,
            this.menu_Help_RegLine,
            this.menu_Help_Help,
            this.menu_Help_About});
			this.menu_Help.OwnerDraw = true;
			this.menu_Help.Text = "X";
			// 
			// menu_Help_Register
			// 
			this.menu_Help_Register.Index = 0;
			this.menu_Help_Register.Text = "Register";
			// 
			// menu_Help_RegLine
			// 
			this.menu_Help_RegLine.Index = 1;
			this.menu_Help_RegLine.Text = "-";
			// 
			// menu_Help_Help
			// 
			this.menu_Help_Help.Index = 2;
			this.menu_Help_Help.Text = "Help...";
			// 
			// menu_Help_About
			// 
			this.menu_Help_About.Index = 3;
			this.menu_Help_About.Text = "About";
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenuStrip = this.contextMenuNotifyIcon;
			this.notifyIcon1.Text = "Taskulon5000";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
			// 
			// contextMenuNotifyIcon
			// 
			this.contextMenuNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showHideTaskulon5000ToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
			this.contextMenuNotifyIcon.Name = "contextMenuNotifyIcon";
			this.contextMenuNotifyIcon.Size = new System.Drawing.Size(137, 54);
			// 
			// showHideTaskulon5000ToolStripMenuItem
			// 
			this.showHideTaskulon5000ToolStripMenuItem.DoubleClickEnabled = true;
			this.showHideTaskulon5000ToolStripMenuItem.Name = "showHideTaskulon5000ToolStripMenuItem";
			this.showHideTaskulon5000ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
			this.showHideTaskulon5000ToolStripMenuItem.Text = "Show/Hide";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(133, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(157, 299);
			this.Controls.Add(this.toolStripContainer1);
			this.InitialDock = RalneTor.Common.ABE_FLAGS.LEFT;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(165, 325);
			this.Name = "Main";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Taskulon5000";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.contextMenuNotifyIcon.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		private void tabbedMDI_ClosePressed(object sender, EventArgs e)
		{
			// Closes the selected tab's form, then removes and disposes the tab itself.
			RalneTor.TabbedMDI.TabPage tab = tabbedMDI.SelectedTab;
			((System.Windows.Forms.Form)tab.Control).Close();
			tabbedMDI.TabPages.Remove(tab);
			tab.Dispose();
		}

		private void tabbedMDI_SelectionChanging(object sender, EventArgs e)
		{
		}

		private void tabbedMDI_SelectionChanged(object sender, EventArgs e)
		{
			// Any tab switch hides the open detail window.
			KillDetailWindows();
		}
		#region Properties

		public Version Version {
			get {
				return _version;
			}
		}

		public object Options {
			get {
				// Returns the struct boxed as an object. The copy still writes through the same
				// host.
				return _prefrences;
			}
		}


		public IPlugin[] Plugins {
			get {
				return _plugins;
			}
		}

		public Tasks TasksDB {
			get {
				return _tasksDB;
			}
		}
		#endregion

		#region External Form Management

		public void NewDetailWindow(Tasks.TaskListRow myRow, bool focus) {
			WhiteForm window = new WhiteForm();
			// Existing detail windows are hidden first, so only the new one stays in the list.
			KillDetailWindows();
			_detailWindows.Add(window);
			window.DBRow = myRow;
			window.StealFocus = focus;
			window.ShowOverTime(Handle, 75);
		}

		/// <summary>
		/// Windows that are not in the visible state are hidden at once. Visible ones go through
		/// HideOverTime with the same 75 that NewDetailWindow passes to ShowOverTime. The list is
		/// emptied either way.
		/// </summary>
		public void KillDetailWindows() {
			foreach(WhiteForm myForm in _detailWindows) {
				if(myForm.FormState != WhiteForm.WhiteFormStates.visible) {
					myForm.Hide();
				}
				else {
					myForm.HideOverTime(Handle, 75);
				}
			}
			_detailWindows.Clear();
		}
		#endregion

		#region MenuEvents
		private void ShouldClose() {
			// The flag must be set before Close, so FormClosing skips the minimize-to-tray path.
			_shouldClose = true;
			this.Close();
		}

		private void ShowHide() {
			// A window shown normally gets hidden to the tray. Hidden, maximized and state 21 get
			// restored. Any other value does nothing.
			int windowState = GetWindowVisibleState(this.Handle, 0, 0);
			if(windowState == (int)RalneTor.Common.WindowState.SW_SHOWNORMAL) {
				// The taskbar button is dropped when the user turned the taskbar off or when
				// minimize-to-tray is on.
				if(!_prefrences.ShowInTaskbar || _prefrences.MinimizeToTray) {
					this.ShowInTaskbar = false;
				}
				KillDetailWindows();
				User32.ShowWindow(this.Handle, (int)RalneTor.Common.WindowState.SW_HIDE);
				if(_prefrences.ShowMinimizeTip) {
					notifyIcon1.ShowBalloonTip(1, "Taskulon5000",
						"Taskulon5000 Has minimized itself to the tray.", ToolTipIcon.Info);
				}
				
			}
			else if(windowState == (int)RalneTor.Common.WindowState.SW_HIDE ||
					windowState == 21 ||
					windowState == (int)RalneTor.Common.WindowState.SW_SHOWMAXIMIZED) {
				// The button returns when either preference wants it. For example, with
				// MinimizeToTray true and ShowInTaskbar false it stays off even while shown.
				if(_prefrences.ShowInTaskbar || !_prefrences.MinimizeToTray) {
					this.ShowInTaskbar = true;
				}
				User32.ShowWindow(this.Handle, (int)RalneTor.Common.WindowState.SW_RESTORE);
				User32.SetForegroundWindow(this.Handle);
			}
		}

		private void showHideTaskulon5000ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowHide();
		}

		private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ShowHide();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShouldClose();
		}

		private void menu_File_New_Click(object sender, EventArgs e) {
			// A Cancel, or a Yes whose save fails, leaves the current list untouched. No discards
			// the changes.
			if(TasksDB.HasChanges()) {
				DialogResult res = MessageBox.Show("Would you like to save changes to the previous task list?", "Taskulon5000 Open List", MessageBoxButtons.YesNoCancel);
				if(res == DialogResult.Cancel || (res == DialogResult.Yes && !SaveFile())) {
					return;
				}
			}
			// Tabs are removed from the last index down, so each removal leaves the remaining
			// indexes valid.
			int i = tabbedMDI.TabPages.Count;
			while(i > 0) {
				i--;
				RalneTor.TabbedMDI.TabPage tab = tabbedMDI.TabPages[i];
				((System.Windows.Forms.Form)tab.Control).Close();
				tabbedMDI.TabPages.Remove(tab);
				tab.Dispose();
			}
			TasksDB.Clear();
			TasksDB.AcceptChanges();
			// A new list has no file yet, so its first Save asks for a name.
			_prefrences.LastOpenFile = "";
			// The three default priority rows are added after AcceptChanges, so the new list
			// reports changes until it is saved.
			DefaultPriorities();
			try {
				// Only the first plugin whose runtime type name is exactly TreeViewerPlugin gets a
				// tab. Any exception in this loop is shown as a message.
				foreach(Plugin plugin in this.Plugins) {
					string type = plugin.GetType().ToString();
					if(type == "Taskulon.TreeViewer.TreeViewerPlugin") {
						Form form = plugin.CreateForm();
						RalneTor.TabbedMDI.TabPage tab = new RalneTor.TabbedMDI.TabPage(plugin.Title, form);
						tabbedMDI.TabPages.Add(tab);
						break;
					}
				}
			}
			catch(Exception e0) {
				MessageBox.Show("There was a problem showing the Task List Plugin:" + Environment.NewLine + Environment.NewLine + e0.Message, "Taskulon5000 - ERROR");
			}
		}

		private void menu_File_Open_Click(object sender, EventArgs e) {
			openFileDialog1.FileName = _prefrences.LastOpenFile;
			// The file dialog comes first, so cancelling it changes nothing. The unsaved-changes
			// prompt follows with the same rules as New.
			if(openFileDialog1.ShowDialog() == DialogResult.OK) {
				if(TasksDB.HasChanges()) {
					DialogResult res = MessageBox.Show("Would you like to save changes to the previous task list?", "Taskulon5000 Open List", MessageBoxButtons.YesNoCancel);
					if(res == DialogResult.Cancel || (res == DialogResult.Yes && !SaveFile())) {
						return;
					}
				}
				int i = tabbedMDI.TabPages.Count;
				while(i > 0) {
					i--;
					RalneTor.TabbedMDI.TabPage tab = tabbedMDI.TabPages[i];
					((System.Windows.Forms.Form)tab.Control).Close();
					tabbedMDI.TabPages.Remove(tab);
					tab.Dispose();
				}
				TasksDB.Clear();
				TasksDB.AcceptChanges();
				// This is set before LoadDataBase because that method reads the file named by this
				// preference.
				_prefrences.LastOpenFile = openFileDialog1.FileName;
				LoadDataBase();
				try {
					foreach(Plugin plugin in this.Plugins) {
						string type = plugin.GetType().ToString();
						if(type == "Taskulon.TreeViewer.TreeViewerPlugin") {
							Form form = plugin.CreateForm();
							RalneTor.TabbedMDI.TabPage tab = new RalneTor.TabbedMDI.TabPage(plugin.Title, form);
							tabbedMDI.TabPages.Add(tab);
							break;
						}
					}
				}
				catch(Exception e0) {
					MessageBox.Show("There was a problem showing the Task List Plugin:" + Environment.NewLine + Environment.NewLine + e0.Message, "Taskulon5000 - ERROR");
					return;
				}
				// Runs after the tab is created, so row changes made while its form is built do
				// not count as unsaved. An error in the plugin step returns before this line.
				TasksDB.AcceptChanges();
			}
		}

		private bool SaveFile() {
			return SaveFile(false);
		}

		/// <summary>
		/// Returns false only when the user cancels the save dialog and then chooses not to discard
		/// the changes. With nothing changed a plain save returns true without writing. Save As
		/// always opens the dialog.
		/// </summary>
		private bool SaveFile(bool forceNewFile) {
			// A plain Save writes to LastOpenFile when that file still exists. A deleted or empty
			// file name falls through to the dialog. Cancelling the dialog under Save As returns
			// true without asking.
			if(forceNewFile || TasksDB.HasChanges()) {
				string lastOpenFile = _prefrences.LastOpenFile;
				if(lastOpenFile != "" && File.Exists(lastOpenFile) && !forceNewFile) {
					_tasksDB.WriteXml(lastOpenFile);
					_tasksDB.AcceptChanges();
				}
				else if(saveFileDialog1.ShowDialog() == DialogResult.OK) {
					_tasksDB.WriteXml(saveFileDialog1.FileName);
					_prefrences.LastOpenFile = saveFileDialog1.FileName;
					_tasksDB.AcceptChanges();
				}
				else {
					if(!forceNewFile && MessageBox.Show("All unsaved changes will be lost.  Continue?", "Taskulon5000 Open List", MessageBoxButtons.YesNo) == DialogResult.No) {
						return false;
					}
				}
			}
			return true;
		}

		private void menu_Help_Help_Click(object sender, EventArgs e) {
			// The relative name is resolved against the current directory. Process.Start opens the
			// file with its associated program.
			if(File.Exists("Taskulon5000.chm")) {
				Process.Start("Taskulon5000.chm");
			}
			else {
				MessageBox.Show("There was a problem launching Help.  File does not exist!", "Taskulon5000 ERROR");
			}
		}

		private void menu_File_Save_Click(object sender, EventArgs e) {
			this.SaveFile(false);
		}

		private void menu_File_SaveAs_Click(object sender, EventArgs e) {
			this.SaveFile(true);
		}

		private void menu_File_Exit_Click(object sender, EventArgs e) {
			ShouldClose();
		}

		private void menu_File_Options_Click(object sender, EventArgs e) {
			// The live document is swapped for a clone, so dialog edits land in the clone while
			// the original waits in _tempSettings. While _tempSettings is set, SetSetting queues
			// changes instead of notifying.
			_tempSettings = _settings;
			_settings = _tempSettings.Clone() as XmlDocument;
			Options options = new Options(this);
			if(options.ShowDialog(this) == DialogResult.OK) {
				// On OK the original is dropped, queued changes are replayed in order, and the
				// edited document is written to disk.
				_tempSettings = null;
				if(SettingChanged != null) {
					foreach(SettingChange change in _recentChanges) {
						SettingChanged.Invoke(change.Section, change.Variable, change.Value);
					}
				}
				_recentChanges.Clear();
				SaveSettings();
			}
			else {
				_recentChanges.Clear();
				_settings = _tempSettings;
				// On cancel the cache is cleared because it holds values from the discarded clone.
				_settingsCache.Clear();
				_tempSettings = null;
			}
		}
		#endregion

		#region Settings
		/// <summary>
		/// The cache is checked first. On a miss the value attribute at /settings/section/variable
		/// is read. A missing node or attribute caches the default, so a later call with another
		/// default gets the first one. For example, after ("Taskulon","X","a"), a call
		/// ("Taskulon","X","b") returns "a".
		/// </summary>
		public string GetSetting(string section, string variable, string def) {
			if(_settingsCache.Contains(section + "." + variable)) {
				return _settingsCache[section + "." + variable] as string;
			}
			// Section and variable become XPath steps, so they must be valid XML element names.
			XmlNode node = _settings.SelectSingleNode(string.Format("/settings/{0}/{1}", section, variable));
			if(node != null) {
				XmlAttribute attr = node.Attributes["value"];
				if(attr != null) {
					_settingsCache[section + "." + variable] = attr.Value;
					return attr.Value;
				}
			}
			_settingsCache[section + "." + variable] = def;
			return def;
		}
		
		/// <summary>
		/// Updates the cache, then creates any missing settings, section or variable node and its
		/// value attribute before setting it. Listeners are told at once only when no Options
		/// dialog is open.
		/// </summary>
		public void SetSetting(string section, string variable, string val) {
			_settingsCache[section + "." + variable] = val;
			if(_tempSettings != null) {
				_recentChanges.Add(new SettingChange(section, variable, val));
			}
			XmlNode settingsNode = _settings.SelectSingleNode("settings");
			if(settingsNode == null) {
				settingsNode = _settings.CreateElement("settings");
				_settings.AppendChild(settingsNode);
			}
			XmlNode sectionNode = settingsNode.SelectSingleNode(section);
			if(sectionNode == null) {
				sectionNode = _settings.CreateElement(section);
				settingsNode.AppendChild(sectionNode);
			}
			XmlNode varNode = sectionNode.SelectSingleNode(variable);
			if(varNode == null) {
				varNode = _settings.CreateElement(variable);
				sectionNode.AppendChild(varNode);
			}
			XmlAttribute varAttr = varNode.Attributes["value"];
			if(varAttr == null) {
				varAttr = _settings.CreateAttribute("value");
				varNode.Attributes.Append(varAttr);
			}
			varAttr.Value = val;
			if(_tempSettings == null && SettingChanged != null) {
				SettingChanged.Invoke(section, variable, val);
			}
		}

		/// <summary>
		/// Holds one delegate. Assigning replaces it, so other listeners stay only if they are
		/// combined with the current value.
		/// </summary>
		public SettingChangedDelegate SettingChanged {
			get {
				return _settingChanged;
			}
			set {
				_settingChanged = value;
			}
		}
		#endregion
		#region Helpers
		/// <summary>
		/// Writes the whole document to settings.xml under Program._dataPath. It always returns
		/// true; an exception from Save propagates.
		/// </summary>
		public bool SaveSettings() {
			_settings.Save(Program._dataPath + @"\settings.xml");
			return true;
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// The database is loaded before plugins, so plugins created in LoadPlugins start with
			// the file's rows already in TasksDB.
			LoadDataBase();
			LoadPlugins();
			// The upgrade notice appears once, for users who already have a file but no stored
			// version. Saving the version stops it from showing again; a fresh install stores it
			// without the notice, so its first saved file brings none.
			if(_prefrences.LastOpenFile != "" && _prefrences.LastVersion == "") {
				_prefrences.LastVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				MessageBox.Show("This new version of Taskulon5000 has changed the way sort values are used.  To avoid complications, please right click in the Tree View and select one of the sort options on any file that was saved prior to this release.  This is the last time you will see this notice.", "Taskulon5000 New Version Notice");
			}
			else if(_prefrences.LastVersion == "") {
				_prefrences.LastVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Tries the current format, then ReadOldXml, and shows an error only if both throw. A
		/// missing file skips straight to the defaults. The final AcceptChanges means neither the
		/// loaded rows nor the default priorities count as edits.
		/// </summary>
		private void LoadDataBase() {
			if(File.Exists(_prefrences.LastOpenFile)) {
				bool reload = false;
				Exception ex = null;
				try {
					_tasksDB.Clear();
					_tasksDB.ReadXml(_prefrences.LastOpenFile);
					_tasksDB.AcceptChanges();
				}
				catch(Exception e) {
					ex = e;
					reload = true;
				}
				if(reload) {
					reload = false;
					try {
						_tasksDB.Clear();
						TasksDB.ReadOldXml(_prefrences.LastOpenFile);
						_tasksDB.AcceptChanges();
						MessageBox.Show("Your tasklist was converted from an old format, some conflicting data has been removed.", "Taskulon5000");
					}
					catch(Exception e) {
						ex = e;
						reload = true;
					}
				}
				if(reload){
					if(ex == null) ex = new Exception("Unknown Error");

					MessageBox.Show("There was a problem loading the database:" + Environment.NewLine + Environment.NewLine + ex.Message, "Taskulon5000 - ERROR");
				}
			}

			//adds default priorities
			DefaultPriorities();

			_tasksDB.AcceptChanges();
		}

		private void DefaultPriorities() {
			// Priorities are added only when the table is empty, so a loaded file keeps its own.
			// Normal is the only row passed true.
			if(_tasksDB.Priority.Rows.Count <= 0) {
				_tasksDB.Priority.AddPriorityRow((int)TaskPriority.High, "High", System.Drawing.ColorTranslator.ToHtml(Color.DarkRed), false);
				_tasksDB.Priority.AddPriorityRow((int)TaskPriority.Normal, "Normal", System.Drawing.ColorTranslator.ToHtml(Color.Black), true);
				_tasksDB.Priority.AddPriorityRow((int)TaskPriority.Low, "Low", System.Drawing.ColorTranslator.ToHtml(Color.DarkGreen), false);
			}
		}

		private void LoadPlugins() {
			// The Plugins folder sits beside the executable and is created if it is absent.
			string path = Path.GetDirectoryName(Application.ExecutablePath) + @"\Plugins";
			if(!Directory.Exists(path)) {
				Directory.CreateDirectory(path);
			}
			ArrayList plugins = new ArrayList();
			// Every DLL in Plugins is scanned. Public types that implement IPlugin and have a
			// no-argument constructor are created. A DLL that fails to load or construct, or
			// whose type is no Plugin, is skipped without notice.
			foreach(string filename in Directory.GetFiles(path, "*.dll")) {
				try {
					Assembly asm = Assembly.LoadFile(filename);
					Type[] types = asm.GetExportedTypes();
					foreach(Type type in types) {
						if(type.GetInterface("Taskulon.PluginInterface.IPlugin") != null) {
							ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
							if(constructor != null) {
								Plugin plugin = (Plugin)constructor.Invoke(null);
								plugin.Version = asm.GetName().Version;
								plugins.Add(plugin);
							}
						}
					}
				}
				catch(Exception) {
				}
			}
			_plugins = plugins.ToArray(typeof(Plugin)) as Plugin[];

			foreach(Plugin plugin in _plugins) {
				plugin.Taskulon = this;
				plugin.ForceTaskulonOpenTab += new ForceTaskulonOpenTabEventHandler(plugin_ForceTaskulonOpenTab);
				plugin.ShowNotify += new ShowNotifyEventHandler(plugin_ShowNotify);
				plugin.ShutDown += new EventHandler(plugin_ShutDown);
 
				System.Windows.Forms.MenuItem item = null;
				// Plugin types that are not one of the six RUNDONTSHOW or DONTRUNDONTSHOW kinds
				// get a menu item tagged with the plugin. The other six have item left null.
				if( plugin.Type != PluginType.MACRO_DONTRUNDONTSHOW && plugin.Type != PluginType.TAB_RUNDONTSHOW &&
					plugin.Type != PluginType.WINDOW_RUNDONTSHOW &&
					plugin.Type != PluginType.MACRO_RUNDONTSHOW && plugin.Type != PluginType.TAB_DONTRUNDONTSHOW &&
					plugin.Type != PluginType.WINDOW_DONTRUNDONTSHOW) {
					item = new System.Windows.Forms.MenuItem(plugin.Title, new EventHandler(pluginMenuItem_Click));
					item.Tag = plugin;
				}

				// A plugin's own menu goes into the File menu just before Plugins, under Export
				// As, or at index 1 of the main menu, which is between File and Help.
				if(plugin.MenuItem != null) {
					switch(plugin.MenuType) {
						case MenuType.MAIN_MENU_SECTION:
							this.menu_File.MenuItems.Add(this.menu_File.MenuItems.IndexOf(this.menu_File_Plugins), plugin.MenuItem);
							break;
						case MenuType.EXPORT_MENU_ITEM:
							this.menu_File_ExportAs.MenuItems.Add(plugin.MenuItem);
							break;
						case MenuType.MY_OWN_MENU:
							mainMenu1.MenuItems.Add(1, plugin.MenuItem);
							break;
					}
				}

				// The tagged item goes under Plugins, or under Export As for the three
				// RUNONEXPORTMENU kinds. Plugins with a null item match neither branch.
				if(plugin.Type != PluginType.MACRO_DONTRUNDONTSHOW && plugin.Type != PluginType.TAB_RUNDONTSHOW &&
					plugin.Type != PluginType.WINDOW_RUNDONTSHOW &&
					plugin.Type != PluginType.MACRO_RUNDONTSHOW && plugin.Type != PluginType.TAB_DONTRUNDONTSHOW &&
					plugin.Type != PluginType.WINDOW_DONTRUNDONTSHOW && plugin.Type != PluginType.WINDOW_RUNONEXPORTMENU &&
					plugin.Type != PluginType.TAB_RUNONEXPORTMENU && plugin.Type != PluginType.MACRO_RUNONEXPORTMENU) {
					menu_File_Plugins.MenuItems.Add(item);
				}
				else if(plugin.Type == PluginType.TAB_RUNONEXPORTMENU || plugin.Type == PluginType.WINDOW_RUNONEXPORTMENU || plugin.Type == PluginType.MACRO_RUNONEXPORTMENU) {
					menu_File_ExportAs.MenuItems.Add(item);
				}

				// Start-up actions. RUNONSTART and RUNDONTSHOW macros run now, and the matching
				// tab kinds get a tab. The matching window kinds open modally, which holds the
				// remaining plugins until the window closes. An unknown type throws and ends the
				// loop.
				switch(plugin.Type) {
					case PluginType.TAB_SHOWONMENU:
					case PluginType.TAB_RUNONEXPORTMENU:
					case PluginType.TAB_DONTRUNDONTSHOW:
					case PluginType.WINDOW_SHOWONMENU:
					case PluginType.WINDOW_RUNONEXPORTMENU:
					case PluginType.WINDOW_DONTRUNDONTSHOW:
					case PluginType.MACRO_RUNONMENU:
					case PluginType.MACRO_RUNONEXPORTMENU:
					case PluginType.MACRO_DONTRUNDONTSHOW:
						break;
					case PluginType.MACRO_RUNONSTART:
					case PluginType.MACRO_RUNDONTSHOW:
						plugin.RunMacro();
						break;
					case PluginType.TAB_SHOWONSTART:
					case PluginType.TAB_RUNDONTSHOW:
						Form form = plugin.CreateForm();
						RalneTor.TabbedMDI.TabPage tab = new RalneTor.TabbedMDI.TabPage(plugin.Title, form);
						tab.Tag = plugin;
						// A tab titled TaskList is placed first. On an empty tab control both
						// branches have the same effect.
						if(plugin.Title == "TaskList") {
							if(tabbedMDI.TabPages.Count > 0) {
								tabbedMDI.TabPages.Insert(0, tab);
							}
							else {
								tabbedMDI.TabPages.Add(tab);
							}
						}
						else {
							tabbedMDI.TabPages.Add(tab);
						}
						break;
					case PluginType.WINDOW_SHOWONSTART:
					case PluginType.WINDOW_RUNDONTSHOW:
						Form form1 = plugin.CreateForm();
						form1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
						form1.Load += new EventHandler(pluginWindow_Load);
						form1.ShowDialog();
						break;
					default:
						throw new Exception(plugin.Title + " ERROR: The method or operation is not implemented.");
				}
			}
			// Selects the TaskList tab when one exists.
			foreach(RalneTor.TabbedMDI.TabPage tab in tabbedMDI.TabPages) {
				if(tab.Tag != null && ((Plugin)tab.Tag).Title == "TaskList") {
					tabbedMDI.SelectedTab = tab;
					break;
				}
			}
		}

		#endregion

		#region Client Events

		/// <summary>
		/// Queues the close on the UI thread. OneWay lets a remoting caller return without waiting.
		/// </summary>
		[OneWay]
		void plugin_ShutDown(object sender, EventArgs e) {
			BeginInvoke(ShouldCloseEvent);
		}

		/// <summary>
		/// Builds a new TaskbarNotifier for each event, sized to the supplied bitmap.
		/// </summary>
		[OneWay]
		void Main_ShowNotifyEvent(object sender, ShowNotifyEventArgs e) {
			TaskbarNotifier notifier = new TaskbarNotifier();
			notifier.SetBackgroundBitmap(e.Bitmap, e.AlphaColor);
			notifier.Size = e.Bitmap.Size;
			notifier.TitleRectangle = e.TitleRectangle;
			notifier.ContentRectangle = e.DescriptionRectangle;
			notifier._keepOpen = e.KeepVisible;
			notifier.Show(e.Title, e.Description, e.TimeToShow, e.TimeToStay, e.TimeToHide);
		}

		private void plugin_ShowNotify(object sender, ShowNotifyEventArgs e) {
			// Marshals the plugin's request, with its sender and arguments, onto the UI thread.
			BeginInvoke(ShowNotifyEvent, new object[] { sender, e });
		}

		private void pluginWindow_Load(object sender, EventArgs e) {
			// Mono centres a window over its parent after Load without keeping it inside the
			// working area, as .NET Framework does, so it is centred and kept inside here.
			Form form = (Form) sender;
			// Centres the form over this window, then clamps it so it stays inside the working
			// area. For example, with the area's right edge at 1000, this window at Left 900 and
			// Width 157, and a form 300 wide, 900 + (157 - 300) / 2 = 829, which is clamped to
			// 1000 - 300 = 700.
			Rectangle area = Screen.GetWorkingArea(this);
			form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			form.Left = Math.Max(area.Left, Math.Min(Left + (Width - form.Width) / 2, area.Right - form.Width));
			form.Top = Math.Max(area.Top, Math.Min(Top + (Height - form.Height) / 2, area.Bottom - form.Height));
		}

		/// <summary>
		/// Reuses an existing tab for the same plugin instance. Otherwise it creates, adds and
		/// selects a new one.
		/// </summary>
		private void plugin_ForceTaskulonOpenTab(object sender, EventArgs e) {
			Plugin plugin = (Plugin) sender;
			foreach(RalneTor.TabbedMDI.TabPage tab in tabbedMDI.TabPages) {
				if(tab.Tag != null && (Plugin) tab.Tag == plugin) {
					tab.Select();
					return;
				}
			}
			Form form = plugin.CreateForm();
			RalneTor.TabbedMDI.TabPage newTab = new RalneTor.TabbedMDI.TabPage(plugin.Title, form);
			newTab.Tag = plugin;
			tabbedMDI.TabPages.Add(newTab);
			tabbedMDI.SelectedTab = newTab;
		}

		/// <summary>
		/// Macro kinds run each time they are clicked. Tab kinds reuse an existing tab for the
		/// plugin. Window kinds open a new modal window on every click.
		/// </summary>
		private void pluginMenuItem_Click(object sender, EventArgs e) {
			System.Windows.Forms.MenuItem mi = (System.Windows.Forms.MenuItem) sender;
			Plugin plugin = (Plugin) mi.Tag;
			switch(plugin.Type) {
				case PluginType.MACRO_RUNONSTART:
				case PluginType.MACRO_RUNONMENU:
				case PluginType.MACRO_RUNONEXPORTMENU:
				case PluginType.MACRO_RUNDONTSHOW:
				case PluginType.MACRO_DONTRUNDONTSHOW:
					plugin.RunMacro();
					break;
				case PluginType.TAB_SHOWONSTART:
				case PluginType.TAB_SHOWONMENU:
				case PluginType.TAB_RUNONEXPORTMENU:
				case PluginType.TAB_RUNDONTSHOW:
				case PluginType.TAB_DONTRUNDONTSHOW:
					foreach(RalneTor.TabbedMDI.TabPage tab in tabbedMDI.TabPages) {
						if(tab.Tag != null && (Plugin) tab.Tag == plugin) {
							tabbedMDI.SelectedTab = tab;
							return;
						}
					}
					Form form = plugin.CreateForm();
					RalneTor.TabbedMDI.TabPage newTab = new RalneTor.TabbedMDI.TabPage(plugin.Title, form);
					newTab.Tag = plugin;
					tabbedMDI.TabPages.Add(newTab);
					tabbedMDI.SelectedTab = newTab;
					break;
				case PluginType.WINDOW_SHOWONSTART:
				case PluginType.WINDOW_SHOWONMENU:
				case PluginType.WINDOW_RUNONEXPORTMENU:
				case PluginType.WINDOW_RUNDONTSHOW:
				case PluginType.WINDOW_DONTRUNDONTSHOW:
					Form form1 = plugin.CreateForm();
					form1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
					form1.Load += new EventHandler(pluginWindow_Load);
					form1.ShowDialog();
					break;
				default:
					throw new Exception(plugin.Title + " ERROR: The method or operation is not implemented.");
			};
		}

		#endregion

		#region Event Handlers

		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close with minimize-to-tray on only hides the window, unless ShouldClose set
			// the flag. Other close reasons always go on.
			if(e.CloseReason == CloseReason.UserClosing && _prefrences.MinimizeToTray && !_shouldClose) {
				e.Cancel = true;
				ShowHide();
				return;
			}
			// The task list save prompt comes first: a save dialog cancelled without discarding the
			// changes keeps the program open. Settings are saved after it, so a file chosen in the
			// save dialog is the last file. Macros stop last, as the save's row changes restart them.
			SaveWindowProperties();
			// The prompt offers Yes and No only, so No closes without saving. A failed save clears
			// the flag, so the close box hides to the tray again afterwards.
			if(_tasksDB.HasChanges() && MessageBox.Show("Would you like to save changes to your task list?", "Taskulon5000 Open List", MessageBoxButtons.YesNo) == DialogResult.Yes && !SaveFile()) {
				e.Cancel = true;
				_shouldClose = false;
				return;
			}
			SaveSettings();
			KillTabs();
			KillMacros();
		}

		/// <summary>
		/// Closes each tab's form but leaves the tabs in place.
		/// </summary>
		private void KillTabs() {
			foreach(RalneTor.TabbedMDI.TabPage tab in tabbedMDI.TabPages) {
				((System.Windows.Forms.Form)tab.Control).Close();
			}
		}

		/// <summary>
		/// Stops only RUNDONTSHOW, RUNONMENU and RUNONSTART macros.
		/// </summary>
		private void KillMacros() {
			foreach(Plugin plugin in _plugins) {
				if(plugin.Type == PluginType.MACRO_RUNDONTSHOW || plugin.Type == PluginType.MACRO_RUNONMENU || plugin.Type == PluginType.MACRO_RUNONSTART) {
					plugin.StopMacro();
				}
			}
		}

		private void SaveWindowProperties() {
			_prefrences.LocationMain = this.Location;
			// Stores UnDockedSize rather than the current Size.
			_prefrences.SizeMain = UnDockedSize;
			_prefrences.InitialDock = InitialDock;
		}

		/// <summary>
		/// Any resize or move hides the detail window.
		/// </summary>
		private void frmMain_SizeChanged(object sender, EventArgs e) {
			KillDetailWindows();
		}

		private void frmMain_Move(object sender, EventArgs e) {
			KillDetailWindows();
		}

		/// <summary>
		/// A change to Checked or to ParentNodeID runs the same rule, so moving a row re-checks it
		/// against its new family.
		/// </summary>
		private void TaskList_ColumnChanged(object sender, DataColumnChangeEventArgs e) {
			if(e.Column.Equals(_tasksDB.TaskList.CheckedColumn)) {
				DBCheckedChanged(e);
			}
			if(e.Column.Equals(_tasksDB.TaskList.ParentNodeIDColumn)) {
				DBCheckedChanged(e);
			}
		}

		/// <summary>
		/// A row stays checked only if all its children are checked, and unchecking a row unchecks
		/// every checked ancestor. Each assignment to Checked raises this handler again. For
		/// example, checking parent A while child B is unchecked sets A back to false, and that
		/// nested call then walks A's ancestors.
		/// </summary>
		private void DBCheckedChanged(DataColumnChangeEventArgs e) {
			if(((Tasks.TaskListRow)e.Row).Checked) {
				Tasks.TaskListRow row = ((Tasks.TaskListRow)e.Row);
				bool check = false;
				// The filter quotes NodeID, so it compares ParentNodeID as text.
				foreach(Tasks.TaskListRow tickedRow in _tasksDB.TaskList.Select(string.Format("ParentNodeID='{0}'", row.NodeID))) {
					if(!tickedRow.Checked) {
						check = true;
						break;
					}
				}
				if(check) {
					row.Checked = false;
				}
			}
			else {
				Tasks.TaskListRow row = ((Tasks.TaskListRow)e.Row);
				while(row != null && !row.IsParentNodeIDNull()) {
					row = row.TaskListRowParent;
					if(row != null && row.Checked) {
						row.Checked = false;
					}
				}
			}
		}

		#endregion

		#region Help

		private void menu_Help_Register_Click(object sender, EventArgs e) {
			Registration reg = new Registration();
			// A Yes result asks for a restart and closes the program.
			if(reg.ShowDialog() == DialogResult.Yes) {
				MessageBox.Show("Taskulon needs to be restarted to validate your registration.  Please restart Taskulon.", "Taskulon5000");
				ShouldClose();
			}
		}

		private void menu_Help_About_Click(object sender, EventArgs e) {
			AboutBox box = new AboutBox();
			box.ShowDialog();
			box.Dispose();
		}

		/// <summary>
		/// Activated fires every time the form gains focus, so this flag limits the check below to
		/// the first activation.
		/// </summary>
		private bool hasActivated = false;
		private void Main_Activated(object sender, EventArgs e) {
			if(!hasActivated) {
				hasActivated = true;
				// With days left, the dialog shows the count and a Yes result closes the program.
				// Otherwise the Register item and its separator are hidden.
				if(Program.evalDaysLeft > 0) {
					Evaluation eval = new Evaluation();
					eval.evalDays.Text = Program.evalDaysLeft.ToString();
					if(eval.ShowDialog() == DialogResult.Yes) {
						ShouldClose();
						return;
					}
				}
				else {
					menu_Help_RegLine.Visible = false;
					menu_Help_Register.Enabled = false;
					menu_Help_Register.Visible = false;
				}
			}
		}

		#endregion
		/// <summary>
		/// Reached through BeginInvoke from plugin_ShutDown, so a plugin's shutdown request closes
		/// the program on the UI thread.
		/// </summary>
		private void Main_ShouldCloseEvent(object sender, EventArgs e) {
			ShouldClose();
		}

	}
}
