namespace Taskulon5000.Properties
{
	/// <summary>
	/// The program's icons and images, from Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Created on first lookup and kept for the life of the process. The base name must match
		/// the embedded resources name, or the first lookup throws
		/// MissingManifestResourceException.
		/// </summary>
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Taskulon5000.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// Each name must match a key in the resx exactly. A missing key makes GetObject return
		/// null, and the getter returns that null.
		/// </summary>
		internal static System.Drawing.Icon Taskulon { get { return (System.Drawing.Icon)ResourceManager.GetObject("Taskulon"); } }
		internal static System.Drawing.Icon options { get { return (System.Drawing.Icon)ResourceManager.GetObject("options"); } }
		internal static System.Drawing.Icon save { get { return (System.Drawing.Icon)ResourceManager.GetObject("save"); } }
		internal static System.Drawing.Icon newTask { get { return (System.Drawing.Icon)ResourceManager.GetObject("newTask"); } }
		internal static System.Drawing.Icon open { get { return (System.Drawing.Icon)ResourceManager.GetObject("open"); } }
		internal static System.Drawing.Icon Help { get { return (System.Drawing.Icon)ResourceManager.GetObject("Help"); } }
		internal static System.Drawing.Bitmap HistoryPlay { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryPlay"); } }
		internal static System.Drawing.Bitmap HistoryPause { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryPause"); } }
		internal static System.Drawing.Bitmap HistoryStop { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryStop"); } }
		internal static System.Drawing.Bitmap HistoryNote { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryNote"); } }
		internal static System.Drawing.Bitmap HistoryEdit { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryEdit"); } }
		internal static System.Drawing.Bitmap HistoryPrivate { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HistoryPrivate"); } }
	}
}
