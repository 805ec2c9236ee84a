using System.Drawing;
using System.Windows.Forms;

namespace RalneTor.Common
{
	public static class ResourceHelper
	{
		/// <summary>
		/// Cuts a horizontal strip into images of imageSize. With transparent set, the colour at
		/// transparentPixel is made transparent in every image.
		/// </summary>
		public static ImageList LoadBitmapStrip(Bitmap strip, Size imageSize, bool transparent, Point transparentPixel)
		{
			ImageList list = new ImageList();
			list.ColorDepth = ColorDepth.Depth32Bit;
			list.ImageSize = imageSize;
			Bitmap bitmap = new Bitmap(strip);
			if (transparent)
				bitmap.MakeTransparent(bitmap.GetPixel(transparentPixel.X, transparentPixel.Y));
			list.Images.AddStrip(bitmap);
			return list;
		}
	}
}
