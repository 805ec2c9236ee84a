namespace Taskulon.Notifications
{
	/// <summary>
	/// The plugin's images, from Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Taskulon.Notifications.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// The pop-up's background; its top-left pixel is the transparent colour.
		/// </summary>
		internal static System.Drawing.Bitmap PopupNotification { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PopupNotification"); } }
	}
}
