using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Taskulon.PluginInterface;

namespace Taskulon.UpdaterBlock
{
	/// <summary>
	/// Starts the updater: File > Updates > Check for Updates and Get New Plugins read the update
	/// list (updates.xml at the update address: one FILE element per file with NAME, URI, MD5,
	/// TYPE, ACTION, VERSION and DESCRIPTION) and show PForm_Updater with what is installed and
	/// what can be downloaded; its ShutDownTaskulon asks Taskulon5000 to exit.
	/// </summary>
	public class UpdaterPlugin : Plugin
	{
		private ITaskulon _taskulon;
		private Prefrences _prefrences;
		private RalneTor.IconMenuItem.MenuItem _menuItem;

		public UpdaterPlugin()
		{
			_menuItem = new RalneTor.IconMenuItem.MenuItem();
			_menuItem.Text = "Updates";
			RalneTor.IconMenuItem.MenuItem update = new RalneTor.IconMenuItem.MenuItem();
			update.Text = "Check for Updates";
			update.Click += delegate { Check(UPDATE_TYPE.UPDATE); };
			RalneTor.IconMenuItem.MenuItem plugins = new RalneTor.IconMenuItem.MenuItem();
			plugins.Text = "Get New Plugins";
			plugins.Click += delegate { Check(UPDATE_TYPE.PLUGINS); };
			_menuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { update, plugins });
		}

		public override string Title { get { return "Updater"; } }
		public override PluginType Type { get { return PluginType.MACRO_DONTRUNDONTSHOW; } }
		public override MenuType MenuType { get { return MenuType.MAIN_MENU_SECTION; } }
		public override RalneTor.IconMenuItem.MenuItem MenuItem { get { return _menuItem; } }
		public override object Options { get { return _prefrences; } }
		public override event EventHandler ShutDown;

		public override ITaskulon Taskulon
		{
			set
			{
				_taskulon = value;
				_prefrences = new Prefrences(_taskulon);
			}
		}

		/// <summary>
		/// Shows the updater for type: the installed components with their versions, and the
		/// list's files of that type, each checked, that are newer than what is installed
		/// (updates) or not installed at all (plugins).
		/// </summary>
		public PForm_Updater Check(UPDATE_TYPE type)
		{
			XmlDocument list = new XmlDocument();
			try
			{
				using (WebClient client = new WebClient())
					list.LoadXml(client.DownloadString(_prefrences.UpdateAddress + "updates.xml"));
			}
			catch (Exception ex)
			{
				MessageBox.Show("The list of updates could not be read:" + Environment.NewLine + Environment.NewLine + ex.Message, "Taskulon5000 Updater");
				return null;
			}

			PForm_Updater form = new PForm_Updater(Process.GetCurrentProcess().Id, type);
			form.BaseAddress = _prefrences.UpdateAddress;
			form.listViewCurrent.Items.Add(new ListViewItem(new string[] { "Taskulon5000", _taskulon.Version.ToString() }));
			foreach (IPlugin plugin in _taskulon.Plugins)
				form.listViewCurrent.Items.Add(new ListViewItem(new string[] { plugin.Title, plugin.Version.ToString() }));

			foreach (XmlElement file in list.SelectNodes("/UPDATES/FILE"))
			{
				if (file.GetAttribute("TYPE") != type.ToString())
					continue;
				string name = file.GetAttribute("NAME");
				Version installed = InstalledVersion(name);
				Version offered = new Version(file.GetAttribute("VERSION"));
				if (type == UPDATE_TYPE.UPDATE ? installed == null || offered <= installed : installed != null)
					continue;
				ListViewItem item = new ListViewItem(new string[] { name, type == UPDATE_TYPE.UPDATE ? offered.ToString() : file.GetAttribute("DESCRIPTION") });
				item.Checked = true;
				item.Group = form.listViewUpdates.Groups[name == "Taskulon5000" ? "main_components" : "plugins"];
				item.Tag = new DownloadObject(name, file.GetAttribute("URI"), file.GetAttribute("MD5"), file.GetAttribute("TYPE"), file.GetAttribute("ACTION"));
				form.listViewUpdates.Items.Add(item);
			}
			form.ShutDownTaskulon += delegate
			{
				if (ShutDown != null)
					ShutDown(this, EventArgs.Empty);
			};
			form.Show();
			return form;
		}

		private Version InstalledVersion(string name)
		{
			if (name == "Taskulon5000")
				return _taskulon.Version;
			foreach (IPlugin plugin in _taskulon.Plugins)
			{
				if (plugin.Title == name)
					return plugin.Version;
			}
			return null;
		}

		public struct Prefrences
		{
			private ITaskulon _taskulon;

			public Prefrences(ITaskulon taskulon)
			{
				_taskulon = taskulon;
			}

			[Category("Updater"), Description("The address of the update server's folder that holds updates.xml and the files."), DisplayName("Update Address"), Browsable(true), DefaultValue("https://updates.example/taskulon/files/")]
			public string UpdateAddress
			{
				get { return _taskulon.GetSetting("Updater", "UpdateAddress", "https://updates.example/taskulon/files/"); }
				set { _taskulon.SetSetting("Updater", "UpdateAddress", value); }
			}
		}
	}
}
