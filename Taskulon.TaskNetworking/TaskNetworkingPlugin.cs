/*
 * Connects the host application to a background network client for tasks. The host must assign
 * Taskulon first, which builds the Prefrences settings wrapper, subscribes to setting changes and
 * creates the Client. After that, changes in the "ServerClient" settings section start, restart or
 * stop a single client thread through RunMacro and StopMacro. The plugin's own menu writes those
 * settings or raises ForceTaskulonOpenTab, and the client's notifications are passed on through
 * ShowNotify.
 */
using System;
using System.Collections.Generic;
using Taskulon.PluginInterface;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Design;
using RalneTor.PasswordInput;
using RalneTor.IconMenuItem;
using TaskNetworkingPlugin.Properties;

namespace Taskulon.TaskNetworking
{
   public class TaskNetworkingPlugin : Taskulon.PluginInterface.Plugin
   {
        /// <summary>
        /// Holds at most one client thread: RunMacro always calls StopMacro before it replaces this
        /// field.
        /// </summary>
        private Thread _clientThread;
        public RalneTor.IconMenuItem.MenuItem _menuItem;

        private RalneTor.IconMenuItem.MenuItem menuTN_Download;
        private System.Windows.Forms.MenuItem menuTN_sep1;
        private RalneTor.IconMenuItem.MenuItem menuTN_Check;
 	    private RalneTor.IconMenuItem.MenuItem menuTN_SendView;

        private Client _client;
        private ITaskulon _taskulon;
        /// <summary>
        /// This is a struct that holds only the host reference, so every copy, including the one
        /// handed to PForm, reads and writes the same stored settings.
        /// </summary>
        private Prefrences _prefrences;
        
        
        public TaskNetworkingPlugin()
        {
            // The menu is built before any host is assigned, so the click handlers depend on
            // _prefrences only once Taskulon has been set.
            MakeMenu();
        }

        private void MakeMenu()
        {
            _menuItem = new RalneTor.IconMenuItem.MenuItem();
            this.menuTN_Download = new RalneTor.IconMenuItem.MenuItem();
            this.menuTN_sep1 = new System.Windows.Forms.MenuItem();
            this.menuTN_Check = new RalneTor.IconMenuItem.MenuItem();
            this.menuTN_SendView = new RalneTor.IconMenuItem.MenuItem();

            //menu parent item
            _menuItem.Text = "X";
            _menuItem.IsTopItem = true;
            _menuItem.Icon = Resources.menu_network;
            // Index values are set below in the same order as this AddRange, from 0 to 3.
            this._menuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuTN_Download,
                this.menuTN_sep1,
                this.menuTN_Check,
                this.menuTN_SendView});
            
            //download menu
            this.menuTN_Download.Icon = Resources.Download;
            this.menuTN_Download.Index = 0;
            this.menuTN_Download.Text = "Download Available Tasks";
            this.menuTN_Download.Click += new System.EventHandler(this.menuTN_Download_Click);
            
            //seperator
            this.menuTN_sep1.Index = 1;
            // A Windows Forms MenuItem whose text is "-" is drawn as a separator line.
            this.menuTN_sep1.Text = "-";
            
            //Check for new task Item
            this.menuTN_Check.Index = 2;
            this.menuTN_Check.Text = "Check for New Tasks";
            this.menuTN_Check.Click += new System.EventHandler(this.menuTN_Check_Click);

            //View Tasks Item
            this.menuTN_SendView.Index = 3;
            this.menuTN_SendView.Text = "Send/View Tasks";
            this.menuTN_SendView.Click += new System.EventHandler(this.menuTN_SendView_Click);
            
        }

        /// <summary>
        /// Only saves AutoDownloadNext as true; SettingChanged answers a true value of that
        /// variable by calling RunMacro.
        /// </summary>
        private void menuTN_Download_Click(object sender, EventArgs e)
        {
            _prefrences.AutoDownloadNext = true;
            return;
        }

        private void menuTN_Check_Click(object sender, EventArgs e)
        {
            // Writes Enable as true only when it already reads true, so a disabled setting is left
            // as it is.
            if (_prefrences.Enable)
                {
                    _prefrences.Enable = true;               
                }
            return;
        }
        

        private void menuTN_SendView_Click(object sender, EventArgs e)
        {
            // The event is null when nothing has subscribed, and the tab request is then dropped.
            if (ForceTaskulonOpenTab != null)
            {
                this.ForceTaskulonOpenTab(this, null);
            }
        }
        
        public override PluginInterface.MenuType MenuType
        {
            get
            {
                return PluginInterface.MenuType.MY_OWN_MENU;
            }
        }

        public override event ForceTaskulonOpenTabEventHandler ForceTaskulonOpenTab;

        public override event ShowNotifyEventHandler ShowNotify;
        
        public override string Title
        {
            get
            {
                return "TaskNet";
            }
        }

        public override Form CreateForm()
        {
            // The form gets the same host, menu and settings wrapper that the client uses.
            return new PForm(_taskulon, _menuItem, _prefrences);
        }

        public override RalneTor.IconMenuItem.MenuItem MenuItem
        {
            get {
            return this._menuItem;
                }
        }

        public override Taskulon.PluginInterface.PluginType Type
        {
            get
            {
                return PluginInterface.PluginType.MACRO_RUNDONTSHOW;
            }
        }

        public override object Options
        {
            get
            {
                return _prefrences;
            }
        }

        /// <summary>
        /// The host must assign this before RunMacro, StopMacro, CreateForm or any menu click is
        /// used. Until then _client is null, and _prefrences is a default struct with a null host.
        /// </summary>
        public override ITaskulon Taskulon
        {
            set {
                _taskulon = value;
                _prefrences = new Prefrences(_taskulon);
                // Clears any pending one-off download request that was saved in an earlier
                // session.
                _prefrences.AutoDownloadNext = false;
                _taskulon.SettingChanged += new SettingChangedDelegate(SettingChanged);
                _client = new Client(_taskulon, _prefrences, this);
                // The plugin re-raises client notifications through its own ShowNotify event.
                _client.ShowNotify += new ShowNotifyEventHandler(_client_ShowNotify);
            }
        }

        private void _client_ShowNotify(object sender, ShowNotifyEventArgs e)
        {
            if (this.ShowNotify != null)
            {
                // The original sender, normally the client, is passed on instead of the plugin.
                this.ShowNotify(sender, e);
            }
        }

        /// <summary>
        /// Reacts only to the "ServerClient" section. AutoDownload and every other variable are
        /// ignored, and AutoDownloadNext becoming false changes nothing.
        /// </summary>
        void SettingChanged(string section, string variable, string val)
        {
            if (section == "ServerClient")
            {
                switch (variable)
                {
                    case "Enable":
                        // bool.Parse throws FormatException for anything other than "True" or
                        // "False", ignoring case and surrounding spaces. The Prefrences setters
                        // store bool.ToString(), which gives exactly those values.
                        if (bool.Parse(val))
                        {
                            RunMacro();
                        }
                        else
                        {
                            StopMacro();
                        }
                        break;
                    case "AutoDownloadNext":
                        if (bool.Parse(val))
                        {
                            RunMacro();
                        }
                        break;
                    // A change to any connection or login value restarts the client, because
                    // RunMacro stops the running thread first. When Enable reads false, RunMacro
                    // does nothing.
                    case "Host":
                    case "Port":
                    case "UserName":
                    case "Password":
                    case "ServerPassword":
                        RunMacro();
                        break;
                }
            }
        }

        /// <summary>
        /// Starts nothing unless the stored Enable setting reads true. For example, a change to
        /// "Host" while disabled leaves the client stopped and the menu as it was.
        /// </summary>
        public override void RunMacro()
        {
            if (_prefrences.Enable)
            {
                // Joins any thread that is still running before a new one is made, so two client
                // threads never share _client.
                StopMacro();
                // Set after StopMacro clears it and before Start, so the new thread sees true from
                // its first read.
                _client.KEEP_RUNNING = true;
                _clientThread = new Thread(new ThreadStart(_client.ClientThread));
                // ManagedThreadId is already assigned when the Thread object is constructed,
                // before Start.
                _clientThread.Name = "Taskulon5000 ClientThread " + _clientThread.ManagedThreadId.ToString();
                _clientThread.Start();
                _client.PulseClient();
                // The menu is enabled only while a client thread has been started. StopMacro
                // disables it again.
                this._menuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Runs from setting changes and from RunMacro, so it can block the calling thread, often
        /// the UI thread, until the client loop ends.
        /// </summary>
        public override void StopMacro()
        {
            try
            {
                this._menuItem.Enabled = false;
                _client.KEEP_RUNNING = false;
                if (_clientThread != null)
                {
                    // ThreadState is compared for equality, so a thread that has not started or
                    // has already stopped is not pulsed or joined.
                    if (_clientThread.ThreadState == ThreadState.Running || _clientThread.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        _client.PulseClient();
                        // Join has no timeout, so it waits until ClientThread returns after it
                        // sees KEEP_RUNNING as false.
                        _clientThread.Join();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed. By then the menu has already been disabled and
                // KEEP_RUNNING is false.
                return;
            }
        }

        /// <summary>
        /// Stores nothing itself: each property reads or writes a host setting in the
        /// "ServerClient" section. The attributes control how a PropertyGrid groups, labels and
        /// shows each property.
        /// </summary>
        public struct Prefrences
        {
            private ITaskulon _taskulon;
            public Prefrences(ITaskulon taskulon)
            {
                _taskulon = taskulon;
            }

            [Category("TaskNetworking"), Description("True to enable Task Networking."), DisplayName("Enable Task Networking"), Browsable(true), DefaultValue(false)]
            public bool Enable
            {
                get
                {
                    // The fallback "False" matches DefaultValue(false). A stored value that is not
                    // a boolean makes the getter throw.
                    return bool.Parse(_taskulon.GetSetting("ServerClient", "Enable", "False"));
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "Enable", value.ToString());
                }
            }

            [Category("TaskNetworking"), Description("True to Automatically Download new tasks, otherwise False."), DisplayName("Auto Download"), Browsable(true), DefaultValue(true)]
            public bool AutoDownload
            {
                get
                {
                    return bool.Parse(_taskulon.GetSetting("ServerClient", "AutoDownload", "True"));
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "AutoDownload", value.ToString());
                }
            }

            /// <summary>
            /// Browsable(false) hides this one-off download flag from the property grid, so only
            /// code sets it.
            /// </summary>
            [Category("TaskNetworking"), Description("True to Automatically Download the next set of new tasks, otherwise False."), DisplayName("Auto Download Next"), Browsable(false), DefaultValue(false)]
            public bool AutoDownloadNext
            {
                get
                {
                    return bool.Parse(_taskulon.GetSetting("ServerClient", "AutoDownloadNext", "False"));
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "AutoDownloadNext", value.ToString());
                }
            }

            [Category("TaskNetworking Server"), Description("The HostName or IP of the Taskulon Server you wish to connect to."), DisplayName("Host Name"), Browsable(true), DefaultValue("")]
            public string Host
            {
                get
                {
                    return _taskulon.GetSetting("ServerClient", "Host", "");
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "Host", value);
                }
            }

            [Category("TaskNetworking Server"), Description("The Port of the Taskulon Server you wish to connect to."), DisplayName("Port"), Browsable(true), DefaultValue(21301)]
            public int Port
            {
                get
                {
                    // Falls back to "21301" when the value is missing, which matches DefaultValue.
                    // A stored value that is not an integer makes int.Parse throw.
                    return int.Parse(_taskulon.GetSetting("ServerClient", "Port", "21301"));
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "Port", value.ToString());
                }
            }

            [Category("TaskNetworking Login Info"), Description("The UserName you use to access the TaskulonServer."), DisplayName("User Name"), Browsable(true), DefaultValue("")]
            public string UserName
            {
                get
                {
                    return _taskulon.GetSetting("ServerClient", "UserName", "");
                }
                set {
                    _taskulon.SetSetting("ServerClient", "UserName", value);
                }
            }

            /// <summary>
            /// The Editor attribute makes the property grid edit this value with
            /// PasswordString.PasswordEditor.
            /// </summary>
            [Category("TaskNetworking Login Info"), Description("The Password that corresponds to your Username on the TaskulonServer."), DisplayName("User Password"), Browsable(true), DefaultValue(""), Editor(typeof(PasswordString.PasswordEditor), typeof(UITypeEditor))]
            public PasswordString Password
            {
                get
                {
                    return new PasswordString(_taskulon.GetSetting("ServerClient", "Password", ""));
                }
                set
                {
                    // Only the inner Password string is stored, and the getter wraps it again in a
                    // new PasswordString.
                    _taskulon.SetSetting("ServerClient", "Password", value.Password);
                }
            }

            [Category("TaskNetworking Login Info"), Description("If your TaskulonServer requires a server-wide password, enter it here."), DisplayName("Server Password"), Browsable(true), DefaultValue(""), Editor(typeof(PasswordString.PasswordEditor), typeof(UITypeEditor))]
            public PasswordString ServerPassword
            {
                get
                {
                    return new PasswordString(_taskulon.GetSetting("ServerClient", "ServerPassword", ""));
                }
                set
                {
                    _taskulon.SetSetting("ServerClient", "ServerPassword", value.Password);
                }
            }
        }
        

    }
}
