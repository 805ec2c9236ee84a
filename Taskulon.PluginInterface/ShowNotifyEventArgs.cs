/*
 * Carries a notification from a plugin to the host's ShowNotify handler: title and description
 * text, each with its own rectangle, three timing values, a keep-visible flag, an optional bitmap
 * and an alpha colour. The constructor fixes all values, and they are exposed read-only.
 */
using System.Drawing;

namespace Taskulon.PluginInterface
{
	public class ShowNotifyEventArgs
	{
		private string _title = string.Empty;
		private Rectangle _titleRect;
		private string _desc = string.Empty;
		private Rectangle _descRect;
		private int _timeToShow = 500;
		private int _timeToStay = 5000;
		private int _timeToHide = 500;
		private bool _keepVisible = false;
		private Bitmap _bitmap = null;
		private Color _alphaColor = Color.Empty;

		/// <summary>
		/// Stores each argument as given, without checks, so null strings, a null bitmap or
		/// negative times pass through unchanged.
		/// </summary>
		public ShowNotifyEventArgs(string title, Rectangle titleRectangle, string desc, Rectangle descRectangle, int timeToShow, int timeToStay, int timeToHide, bool keepVisible, Bitmap bitmap, Color alphaColor)
		{
			this._title = title;
			this._titleRect = titleRectangle;
			this._desc = desc;
			this._descRect = descRectangle;
			this._timeToShow = timeToShow;
			this._timeToStay = timeToStay;
			this._timeToHide = timeToHide;
			this._keepVisible = keepVisible;
			// The bitmap is stored by reference, so the caller and the receiver share one Bitmap
			// object.
			this._bitmap = bitmap;
			this._alphaColor = alphaColor;
		}

		public Bitmap Bitmap
		{
			get { return _bitmap; }
		}

		public Color AlphaColor
		{
			get { return _alphaColor; }
		}

		public string Title
		{
			get { return _title; }
		}

		public Rectangle TitleRectangle
		{
			get { return _titleRect; }
		}

		public string Description
		{
			get { return _desc; }
		}

		public Rectangle DescriptionRectangle
		{
			get { return _descRect; }
		}

		public int TimeToShow
		{
			get { return _timeToShow; }
		}

		public int TimeToHide
		{
			get { return _timeToHide; }
		}

		public int TimeToStay
		{
			get { return _timeToStay; }
		}

		public bool KeepVisible
		{
			get { return _keepVisible; }
		}
	}
}
