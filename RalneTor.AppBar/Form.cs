using System;
using System.Drawing;
using System.Windows.Forms;
using RalneTor.Common;

namespace RalneTor.AppBar
{
	/// <summary>
	/// A form that docks itself on one edge of its screen's working area when it shows: full
	/// height on LEFT and RIGHT, full width on TOP and BOTTOM. It places itself there; it does
	/// not register with the Windows shell.
	/// </summary>
	public class Form : System.Windows.Forms.Form
	{
		private ABE_FLAGS _initialDock = ABE_FLAGS.LEFT;
		private Size _unDockedSize = Size.Empty;

		/// <summary>
		/// The edge the form docks on when it shows.
		/// </summary>
		public ABE_FLAGS InitialDock
		{
			get { return _initialDock; }
			set { _initialDock = value; }
		}

		/// <summary>
		/// The size the form has when it is not docked: its size before it docked.
		/// </summary>
		public Size UnDockedSize
		{
			get { return _unDockedSize.IsEmpty ? Size : _unDockedSize; }
		}

		private bool _loaded;

		/// <summary>
		/// Load is raised once: Mono raises it again when a property change (ShowInTaskbar among
		/// them) recreates the window's handle.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (_loaded)
				return;
			_loaded = true;
			base.OnLoad(e);
			DockOnEdge();
		}

		private void DockOnEdge()
		{
			_unDockedSize = Size;
			Rectangle area = Screen.FromControl(this).WorkingArea;
			switch (_initialDock)
			{
				case ABE_FLAGS.LEFT:
					Bounds = new Rectangle(area.Left, area.Top, Width, area.Height);
					break;
				case ABE_FLAGS.RIGHT:
					Bounds = new Rectangle(area.Right - Width, area.Top, Width, area.Height);
					break;
				case ABE_FLAGS.TOP:
					Bounds = new Rectangle(area.Left, area.Top, area.Width, Height);
					break;
				case ABE_FLAGS.BOTTOM:
					Bounds = new Rectangle(area.Left, area.Bottom - Height, area.Width, Height);
					break;
			}
		}

		/// <summary>
		/// The show state of the window behind hWnd as a ShowWindow command: 1 (SW_SHOWNORMAL)
		/// while it shows normally, 3 (SW_SHOWMAXIMIZED) while maximized, 0 (SW_HIDE) while
		/// hidden or minimized.
		/// </summary>
		public int GetWindowVisibleState(IntPtr hWnd, int unused1, int unused2)
		{
			System.Windows.Forms.Form form = Control.FromHandle(hWnd) as System.Windows.Forms.Form;
			if (form == null || !form.Visible || form.WindowState == FormWindowState.Minimized)
				return (int)RalneTor.Common.WindowState.SW_HIDE;
			if (form.WindowState == FormWindowState.Maximized)
				return (int)RalneTor.Common.WindowState.SW_SHOWMAXIMIZED;
			return (int)RalneTor.Common.WindowState.SW_SHOWNORMAL;
		}
	}
}
