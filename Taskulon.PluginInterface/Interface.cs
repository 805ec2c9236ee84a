/*
 * Defines the contract between the host and its plugins. Each plugin reports a title, a kind,
 * options, an optional menu item and a Version, receives the host through the write-only Taskulon
 * property, and raises events back to the host. Settings are read and written by section and
 * variable name, with a caller-supplied default on read.
 */
using System;
using System.Windows.Forms;
using RalneTor.IconMenuItem;
using MenuItem = RalneTor.IconMenuItem.MenuItem;
using Taskulon.Database;

namespace Taskulon.PluginInterface
{
	public enum MenuType { MAIN_MENU_SECTION = 0, MY_OWN_MENU = 1, EXPORT_MENU_ITEM = 2 };
	public delegate void ForceTaskulonOpenTabEventHandler(object sender, EventArgs e);
	public delegate void ShowNotifyEventHandler(object sender, ShowNotifyEventArgs e);
	/// <summary>
	/// Fifteen members, five for each of the TAB, WINDOW and MACRO prefixes; values follow
	/// declaration order from 0.
	/// </summary>
	public enum PluginType
	{
		TAB_SHOWONSTART,
		TAB_SHOWONMENU,
		TAB_RUNONEXPORTMENU,
		TAB_RUNDONTSHOW,
		TAB_DONTRUNDONTSHOW,
		WINDOW_SHOWONSTART,
		WINDOW_SHOWONMENU,
		WINDOW_RUNONEXPORTMENU,
		WINDOW_RUNDONTSHOW,
		WINDOW_DONTRUNDONTSHOW,
		MACRO_RUNONSTART,
		MACRO_RUNONMENU,
		MACRO_RUNONEXPORTMENU,
		MACRO_RUNDONTSHOW,
		MACRO_DONTRUNDONTSHOW
	};

	public interface IPlugin
	{
		string Title { get; }
		event ForceTaskulonOpenTabEventHandler ForceTaskulonOpenTab;
		event ShowNotifyEventHandler ShowNotify;
		event EventHandler ShutDown;
		PluginType Type { get; }
		object Options { get; }
		MenuItem MenuItem { get; }
		MenuType MenuType { get; }
		/// <summary>
		/// Write-only, so a plugin must keep its own copy of the host reference if it needs it
		/// later.
		/// </summary>
		ITaskulon Taskulon { set; }
		Version Version { get; set; }
		Form CreateForm();
		void RunMacro();
		void StopMacro();
	}

	public delegate void SettingChangedDelegate(string section, string variable, string val);

	public interface ITaskulonSettings
	{
		string GetSetting(string section, string variable, string def);
		void SetSetting(string section, string variable, string val);
		/// <summary>
		/// A delegate property rather than an event, so assigning with = replaces every handler
		/// already attached; add handlers with +=.
		/// </summary>
		SettingChangedDelegate SettingChanged { get; set; }
		bool SaveSettings();
	}
}
