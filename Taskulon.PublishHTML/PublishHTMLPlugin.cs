/*
 * Plugs the HTML publisher into the host as a macro run from a menu and exposes its FTP settings
 * as an options object. The host must assign Taskulon first: that setter builds the Prefrences
 * value that both RunMacro and Options hand out. Prefrences keeps no values of its own; every
 * property reads or writes the host's settings under the PublishHTML section, so edits made in the
 * options editor reach the next publish.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using RalneTor.PasswordInput;
using RalneTor.FTP;

using Taskulon.PluginInterface;
using static Taskulon.Database.Tasks;

namespace Taskulon.PublishHTML
{
	public class PublishHTMLPlugin : Plugin
	{
		private ITaskulon _taskulon;
		private Prefrences _prefrences;

		override public PluginType Type { get { return PluginType.MACRO_RUNONMENU; }}
		override public string Title { get { return "PublishHTML"; } }
        override public void RunMacro()
		{
			Publish.DoPublish(_taskulon,_prefrences);
		}

        /// <summary>
        /// Assigning a host replaces the preferences with ones bound to it; before that,
        /// _prefrences holds a null host and any property access fails.
        /// </summary>
        override public ITaskulon Taskulon { set 
										   {
											   _taskulon = value;
											   _prefrences = new Prefrences(_taskulon);
										   }
		}
        override public object Options { get { return _prefrences; } }

		/// <summary>
		/// Because the struct holds only the host reference, every copy reads and writes the same
		/// stored settings.
		/// </summary>
		public struct Prefrences
		{
			private ITaskulon _taskulon;

			public Prefrences(ITaskulon taskulon)
			{
				_taskulon = taskulon;
			}

			/// <summary>
			/// The attributes lay the properties out in a property grid; each DefaultValue matches
			/// the default passed to GetSetting.
			/// </summary>
			[DefaultValue("")]
			[Category("Publish HTML Server Info"),Description("The HostName or IP of the FTP Server you wish to export to."),DisplayName("Host Name"),Browsable(true)]
			public string Host				{	get {	return _taskulon.GetSetting("PublishHTML","Host",""); } set { _taskulon.SetSetting("PublishHTML","Host",value); } }
			
			/// <summary>
			/// The port is stored as text and parsed on every read, so a stored value that is not a
			/// number makes Int32.Parse throw.
			/// </summary>
			[DefaultValue(21)]
			[Category("Publish HTML Server Info"),Description("The Port of the FTP Server you wish to export to."),DisplayName("Port"),Browsable(true)]
			public int Port					{	get {	return Int32.Parse(_taskulon.GetSetting("PublishHTML","Port","21")); } set { _taskulon.SetSetting("PublishHTML","Port",value.ToString()); } }

			[DefaultValue("")]
			[Category("Publish HTML Login Info"),Description("The UserName you use to access the FTP Server."),DisplayName("User Name"),Browsable(true)]
			public string UserName			{	get {	return _taskulon.GetSetting("PublishHTML","UserName",""); } set { _taskulon.SetSetting("PublishHTML","UserName",value); } }
			//Password
			[DefaultValue("")]
			[Category("Publish HTML Login Info"),Description("The Password that corresponds to your Username on the FTP Server."),DisplayName("User Password"),Browsable(true),Editor(typeof(PasswordString.PasswordEditor),typeof(System.Drawing.Design.UITypeEditor))]
			public PasswordString Password	{	get {	return new PasswordString(_taskulon.GetSetting("PublishHTML","Password","")); } set { _taskulon.SetSetting("PublishHTML","Password",value.Password); } }

			/// <summary>
			/// The setter drops one trailing slash because Publish appends /images and /items to
			/// this path. For example, /home/site/tasklist/ is stored as /home/site/tasklist, while
			/// an empty value is stored as is.
			/// </summary>
			[DefaultValue("")]
			[Category("Publish HTML Upload Info"),Description("The Path you will upload to.  PLEASE NOTE: when exporting any index.html, list.html, blank.html, etc will be overwritten.  Please make sure you are uploading this to where you wish your tasklist to be uploaded.\r\nExample: /home/site/public_html/tasklist"),DisplayName("Directory Path"),Browsable(true)]
			public string DirectoryPath		{	get {	return _taskulon.GetSetting("PublishHTML","DirectoryPath",""); } set { if(value.Length>0 && value[value.Length-1]=='/')	_taskulon.SetSetting("PublishHTML","DirectoryPath",value.Substring(0,value.Length-1));else _taskulon.SetSetting("PublishHTML","DirectoryPath",value); } }
		}
	}
}
