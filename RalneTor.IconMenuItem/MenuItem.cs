using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace RalneTor.IconMenuItem
{
	/// <summary>
	/// A custom MenuItem class that is able to hold an Icon
	/// and change the Font.
	/// </summary>
	public class MenuItem : System.Windows.Forms.MenuItem
	{
		#region "Declarations"

		private System.ComponentModel.IContainer components;

		private Font _font;
		private Icon _icon;
		private bool _isTopItem;

		#endregion

		#region "Constructors"

		/// <summary>
		/// Creates a new instance of the MenuItem class
		/// </summary>
		public MenuItem()
		{
			_font = SystemInformation.MenuFont;
			// OwnerDraw makes Windows Forms call OnMeasureItem and OnDrawItem for this item.
			OwnerDraw = true;
		}

		/// <summary>
		/// Creates a new instance of the MenuItem class
		/// </summary>
		/// <param name="menuText">The Caption displayed by the menu item.</param>
		/// <param name="handler">The event delegate for the item.</param>
		/// <param name="shortcut">The shortcut attached to the item.</param>
		/// <param name="icon">The icon displayed by the menu item.</param>
		public MenuItem(System.String menuText, System.EventHandler handler, System.Windows.Forms.Shortcut shortcut, System.Drawing.Icon icon) :
			base(menuText, handler, shortcut)
		{
			_icon = icon;
			_font = SystemInformation.MenuFont;
			OwnerDraw = true;
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// The Icon that is displayed by the menu item.
		/// </summary>
		public Icon Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				_icon = value;
			}
		}
		/// <summary>
		/// The Font displayed by the menu item.
		/// </summary>
		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}
		/// <summary>
		/// Whether or not the menu item is on the main bar.
		/// </summary>
		public bool IsTopItem
		{
			get
			{
				return _isTopItem;
			}
			set
			{
				_isTopItem = value;
			}
		}

		#endregion

		#region "Methods"

		/// <summary>
		/// Measures the size of the menu item
		/// </summary>
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);

			StringFormat sf = new StringFormat();
			sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			// The tab stop at 50 places the shortcut that AppendShortcut adds after a tab, so
			// caption and shortcut line up in a column; the same setting is used when drawing.
			sf.SetTabStops(50F, new float[]{0F});

			//get size of icon and text
			if(_icon != null && _icon.Height > _font.Height)
			{
				// Height follows the taller of icon and font plus 6 pixels, e.g. a 16-pixel icon
				// with a 13-pixel font gives 22.
				e.ItemHeight = _icon.Height + 6;
			}
			else
			{
				e.ItemHeight = _font.Height + 6;
			}

			//handle separators
			if(Text != "" && Text != "X")
			{
				// Text is empty or "X" for items treated as separators, which get zero text width;
				// the 1000 limit caps the layout width MeasureString may use.
				e.ItemWidth = (int)e.Graphics.MeasureString(AppendShortcut(), _font, 1000, sf).Width + 5;
			}
			else
			{
				e.ItemWidth = 0;
			}

			//handle icons
			if(Icon != null)
			{
				// The icon width is added even to separator-style items, so an icon-only item is
				// exactly as wide as its icon.
				e.ItemWidth = e.ItemWidth + _icon.Width;
			}
			
			//clean-up
			sf.Dispose();
		}

		/// <summary>
		/// This will happen each time a MenuItem needs to draw/redraw
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			SolidBrush sb = new SolidBrush(SystemColors.Control);
			// The state must equal exactly Selected|NoAccelerator or HotLight|NoAccelerator; any
			// extra flag such as Focus or NoFocusRect leaves the item unhighlighted.
			if(e.State == (DrawItemState.Selected | DrawItemState.NoAccelerator) || 
				e.State == (DrawItemState.HotLight | DrawItemState.NoAccelerator))
			{
				sb.Color = SystemColors.Highlight;
			}
			else if(_isTopItem)
			{
				sb.Color = SystemColors.Control;
			}
			else
			{
				sb.Color = SystemColors.Menu;
			}

			base.OnDrawItem(e);
			//draw the background
			e.Graphics.FillRectangle(sb, e.Bounds);

			//handle icons
			if(_icon != null)
			{
				//don't draw on separators
				if(Text != "" && Text != "X")
				{
					if(Enabled)
					{
						e.Graphics.DrawIcon(_icon, e.Bounds.Left + 3, e.Bounds.Top + 3);
					}
					else
					{
						// Disabled icons are drawn greyed over the current background colour, so
						// sb must still hold that colour here.
						using (Bitmap bitmap = _icon.ToBitmap())
							System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, bitmap, e.Bounds.Left + 3, e.Bounds.Top + 3, sb.Color);
					}
				}
				//since there's no text, draw in the center
				else
				{
					if(Enabled)
					{
						// With no caption the icon is centred horizontally, e.g. bounds 40 wide
						// and a 16-pixel icon give a left offset of 12.
						e.Graphics.DrawIcon(_icon, e.Bounds.Left + (e.Bounds.Width - _icon.Width) / 2, e.Bounds.Top + 3);
					}
					else
					{
						using (Bitmap bitmap = _icon.ToBitmap())
							System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, bitmap, e.Bounds.Left + (e.Bounds.Width - _icon.Width) / 2, e.Bounds.Top + 3, sb.Color);
					}
				}
			}

			StringFormat sf = new StringFormat();
			sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			sf.SetTabStops(50F, new float[]{0F});

			//set the text color
			if(Enabled)
			{
				sb.Color = SystemColors.WindowText;
			}
			else
			{
				sb.Color = SystemColors.GrayText;
			}

			//draw it
			if(Text != "" && Text != "X")
			{
				if(_icon != null)
				{
					e.Graphics.DrawString(AppendShortcut(), _font, sb, e.Bounds.Left + _icon.Width + 10, e.Bounds.Top + 2, sf);
				}
				else
				{
					// Without an icon the caption still starts 26 pixels in, keeping it aligned
					// with items that have a 16-pixel icon.
					e.Graphics.DrawString(AppendShortcut(), _font, sb, e.Bounds.Left + 16 + 10, e.Bounds.Top + 2, sf);
				}
			}

			//clean-up
			sb.Dispose();
			sf.Dispose();
		}

		/// <summary>
		/// appends our shortcut text
		/// </summary>
		private string AppendShortcut()
		{
			string asc = Text;
			//shortcut keys are setup in the constructor
			if(this.ShowShortcut && (Keys)this.Shortcut != Keys.None)
			{
				Keys k = (Keys)this.Shortcut;
				// Character 9 is a tab, which the tab stop set on the StringFormat uses to push
				// the shortcut name to the right.
				asc = asc + Convert.ToChar(9) + TypeDescriptor.GetConverter(k.GetType()).ConvertToString(k);
			}
			return asc;
		}

		/// <summary>
		/// Releases the resources used by the MenuItem and its child objects
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
	}

}
