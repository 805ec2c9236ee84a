using System.IO;

namespace Taskulon.UpdaterBlock
{
	/// <summary>
	/// What the updater writes beside Taskulon5000 to finish an update after it exits: the
	/// SharpZipLib and RalneTor.WaitForExit assemblies and the batch scripts, embedded at build.
	/// </summary>
	internal class Resources
	{
		private static byte[] Read(string name)
		{
			using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Taskulon.UpdaterBlock." + name))
			using (MemoryStream bytes = new MemoryStream())
			{
				stream.CopyTo(bytes);
				return bytes.ToArray();
			}
		}

		internal static byte[] ICSharpCode_SharpZipLib { get { return Read("ICSharpCode.SharpZipLib.dll"); } }
		internal static byte[] RalneTor_WaitForExit { get { return Read("RalneTor.WaitForExit.exe"); } }
		internal static string wait { get { return System.Text.Encoding.ASCII.GetString(Read("wait.bat")); } }
		internal static string copy_files { get { return System.Text.Encoding.ASCII.GetString(Read("copy_files.bat")); } }
		internal static string cleanup { get { return System.Text.Encoding.ASCII.GetString(Read("cleanup.bat")); } }
	}
}
