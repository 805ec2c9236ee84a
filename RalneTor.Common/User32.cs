using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalneTor.Common
{
	/// <summary>
	/// The user32 calls this library's callers make, done through Windows Forms so that they work
	/// where no user32.dll exists. The constants keep their Windows values.
	/// </summary>
	public static class User32
	{
		public const int WM_NCHITTEST = 0x0084;
		public const int WM_NCLBUTTONDOWN = 0x00A1;
		public const int WM_SIZING = 0x0214;

		public const int HTCAPTION = 2;
		public const int HTLEFT = 10;
		public const int HTRIGHT = 11;
		public const int HTTOP = 12;
		public const int HTTOPLEFT = 13;
		public const int HTTOPRIGHT = 14;
		public const int HTBOTTOM = 15;
		public const int HTBOTTOMLEFT = 16;
		public const int HTBOTTOMRIGHT = 17;
		public const int HTCLOSE = 20;

		public const int WMSZ_RIGHT = 2;
		public const int WMSZ_TOPRIGHT = 5;
		public const int WMSZ_BOTTOM = 6;
		public const int WMSZ_BOTTOMLEFT = 7;
		public const int WMSZ_BOTTOMRIGHT = 8;

		/// <summary>
		/// Shows, hides, restores or minimizes the control behind hWnd as nCmdShow (a WindowState
		/// value) says. Returns whether it was visible before.
		/// </summary>
		public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			bool wasVisible = c.Visible;
			Form f = c as Form;
			switch ((WindowState)nCmdShow)
			{
				case WindowState.SW_HIDE:
					c.Visible = false;
					break;
				case WindowState.SW_SHOWMINIMIZED:
				case WindowState.SW_MINIMIZE:
				case WindowState.SW_SHOWMINNOACTIVE:
					if (f != null) f.WindowState = FormWindowState.Minimized;
					break;
				case WindowState.SW_SHOWMAXIMIZED:
					if (f != null) f.WindowState = FormWindowState.Maximized;
					c.Visible = true;
					break;
				case WindowState.SW_SHOWNORMAL:
				case WindowState.SW_RESTORE:
					if (f != null && f.WindowState != FormWindowState.Normal) f.WindowState = FormWindowState.Normal;
					c.Visible = true;
					break;
				default:
					c.Visible = true;
					break;
			}
			return wasVisible;
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			Form f = Control.FromHandle(hWnd) as Form;
			if (f == null)
				return false;
			f.Activate();
			return true;
		}

		/// <summary>
		/// The window's bounds in screen coordinates.
		/// </summary>
		public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			Rectangle r = c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
			rect.left = r.Left;
			rect.top = r.Top;
			rect.right = r.Right;
			rect.bottom = r.Bottom;
			return true;
		}

		public static bool GetCursorPos(ref POINT point)
		{
			Point p = Cursor.Position;
			point.x = p.X;
			point.y = p.Y;
			return true;
		}
	}
}
