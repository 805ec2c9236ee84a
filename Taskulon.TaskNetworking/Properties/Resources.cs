namespace TaskNetworkingPlugin.Properties
{
	/// <summary>
	/// The plugin's icons and images, from Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("TaskNetworkingPlugin.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Icon menu_network { get { return (System.Drawing.Icon)ResourceManager.GetObject("menu_network"); } }
		internal static System.Drawing.Icon Download { get { return (System.Drawing.Icon)ResourceManager.GetObject("Download"); } }

		/// <summary>
		/// The pop-up's background; its top-left pixel is the transparent colour.
		/// </summary>
		internal static System.Drawing.Bitmap PopupNotification { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PopupNotification"); } }
	}
}
