/*
 * Gives plugins a base implementation of IPlugin in which only Title and Type must be supplied;
 * every other member does nothing or returns null by default, and MenuType defaults to
 * MAIN_MENU_SECTION.
 */
using System;
using System.Windows.Forms;
using RalneTor.IconMenuItem;
using MenuItem = RalneTor.IconMenuItem.MenuItem;

namespace Taskulon.PluginInterface
{
	public abstract class Plugin : IPlugin
	{
		public abstract string Title { get; }
		public abstract PluginType Type { get; }
		/// <summary>
		/// The setter discards the host; override it to keep the reference.
		/// </summary>
		public virtual ITaskulon Taskulon { set { } }
		protected Version _version;
		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}
		public virtual object Options { get { return null; } }
		public virtual MenuItem MenuItem { get { return null; } }
		public virtual MenuType MenuType { get { return MenuType.MAIN_MENU_SECTION; } }
		public virtual Form CreateForm() { return null; }
		public virtual void RunMacro() { }
		public virtual void StopMacro() { }
		public virtual event ForceTaskulonOpenTabEventHandler ForceTaskulonOpenTab;
		public virtual event ShowNotifyEventHandler ShowNotify;
		public virtual event EventHandler ShutDown;
	}
}
