using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RalneTor.TabbedMDI
{
	/// <summary>
	/// Shows one tab per hosted form: a strip of titles with a close button on the right, and
	/// the selected tab's form below it.
	/// </summary>
	public class TabControl : Control
	{
		private const int StripHeight = 20;
		private TabPageCollection _tabPages;
		private TabPage _selectedTab;
		private Panel _content;
		private bool _idePixelArea = true;
		private bool _idePixelBorder = true;

		public event EventHandler ClosePressed;
		public event EventHandler SelectionChanging;
		public event EventHandler SelectionChanged;

		public TabControl()
		{
			_tabPages = new TabPageCollection(this);
			_content = new Panel();
			Controls.Add(_content);
			// UserPaint with double buffering draws the strip only in OnPaint, without flicker.
			// ResizeRedraw repaints it when a width change moves the close button.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		/// <summary>
		/// Fills the strip with the control colour when true, with the window colour otherwise.
		/// </summary>
		public bool IDEPixelArea
		{
			get { return _idePixelArea; }
			set { _idePixelArea = value; Invalidate(); }
		}

		/// <summary>
		/// Draws a border round the content area when true.
		/// </summary>
		public bool IDEPixelBorder
		{
			get { return _idePixelBorder; }
			set { _idePixelBorder = value; _content.BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
		}

		public TabPageCollection TabPages
		{
			get { return _tabPages; }
		}

		public TabPage SelectedTab
		{
			get { return _selectedTab; }
			set
			{
				// Assigning the tab that is already selected raises no events.
				if (value == _selectedTab)
					return;
				// Raised while SelectedTab is still the old tab.
				if (SelectionChanging != null)
					SelectionChanging(this, EventArgs.Empty);
				if (_selectedTab != null)
					_selectedTab.Visible = false;
				_selectedTab = value;
				if (_selectedTab != null)
				{
					_selectedTab.Visible = true;
					// All pages share one panel, so the selected page is brought to the top of its
					// z-order.
					_selectedTab.BringToFront();
				}
				Invalidate();
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called after the page is in the collection. Pages start hidden, and the first page added
		/// becomes the selected tab.
		/// </summary>
		internal void Added(TabPage page)
		{
			page.Owner = this;
			page.Dock = DockStyle.Fill;
			page.Visible = false;
			_content.Controls.Add(page);
			if (_selectedTab == null)
				SelectedTab = page;
			Invalidate();
		}

		/// <summary>
		/// Called after the page has left the collection, so the first remaining page takes over,
		/// or null once none is left.
		/// </summary>
		internal void Removed(TabPage page)
		{
			_content.Controls.Remove(page);
			if (page == _selectedTab)
				SelectedTab = _tabPages.Count > 0 ? _tabPages[0] : null;
			Invalidate();
		}

		/// <summary>
		/// The selected tab fills the control below the strip.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Math.Max keeps the height at zero when the control is shorter than the strip.
			_content.Bounds = new Rectangle(0, StripHeight, Width, Math.Max(0, Height - StripHeight));
		}

		private Rectangle CloseButton
		{
			// A square inset 3 pixels inside the strip's rightmost 20 pixels. With Width 300 it is
			// (283, 3, 14, 14).
			get { return new Rectangle(Width - StripHeight + 3, 3, StripHeight - 6, StripHeight - 6); }
		}

		/// <summary>
		/// Each tab is its text width plus 12 (6 pixels each side) and starts after the widths of
		/// all the tabs before it. The widths are measured again on every call.
		/// </summary>
		private Rectangle TabBounds(Graphics g, int index)
		{
			int left = 0;
			for (int i = 0; i < index; i++)
				left += (int)g.MeasureString(_tabPages[i].Text, Font).Width + 12;
			return new Rectangle(left, 0, (int)g.MeasureString(_tabPages[index].Text, Font).Width + 12, StripHeight);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.FillRectangle(_idePixelArea ? SystemBrushes.Control : SystemBrushes.Window, 0, 0, Width, StripHeight);
			for (int i = 0; i < _tabPages.Count; i++)
			{
				Rectangle r = TabBounds(g, i);
				if (_tabPages[i] == _selectedTab)
				{
					g.FillRectangle(SystemBrushes.Window, r);
					g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height);
				}
				g.DrawString(_tabPages[i].Text, Font, SystemBrushes.ControlText, r.X + 6, r.Y + 3);
			}
			Rectangle close = CloseButton;
			g.DrawLine(SystemPens.ControlText, close.Left + 3, close.Top + 3, close.Right - 3, close.Bottom - 3);
			g.DrawLine(SystemPens.ControlText, close.Right - 3, close.Top + 3, close.Left + 3, close.Bottom - 3);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// The close button is tested first, so a tab lying under it cannot be selected there.
			// ClosePressed only signals; removing the page is left to the handler.
			if (CloseButton.Contains(e.Location))
			{
				if (ClosePressed != null && _selectedTab != null)
					ClosePressed(this, EventArgs.Empty);
				return;
			}
			// Measures with this control's Graphics and Font, as OnPaint does, so the hit areas
			// match what was drawn.
			using (Graphics g = CreateGraphics())
			{
				for (int i = 0; i < _tabPages.Count; i++)
				{
					if (TabBounds(g, i).Contains(e.Location))
					{
						SelectedTab = _tabPages[i];
						return;
					}
				}
			}
		}
	}

	public class TabPageCollection : IEnumerable
	{
		private ArrayList _pages = new ArrayList();
		private TabControl _owner;

		internal TabPageCollection(TabControl owner)
		{
			_owner = owner;
		}

		public int Count
		{
			get { return _pages.Count; }
		}

		public TabPage this[int index]
		{
			get { return (TabPage)_pages[index]; }
		}

		public void Add(TabPage page)
		{
			_pages.Add(page);
			_owner.Added(page);
		}

		public void Insert(int index, TabPage page)
		{
			_pages.Insert(index, page);
			_owner.Added(page);
		}

		public void Remove(TabPage page)
		{
			_pages.Remove(page);
			_owner.Removed(page);
		}

		public IEnumerator GetEnumerator()
		{
			return _pages.GetEnumerator();
		}
	}

	/// <summary>
	/// One tab: the form it hosts, shown without its border and filling the page.
	/// </summary>
	public class TabPage : Panel
	{
		private Form _form;
		internal TabControl Owner;

		public TabPage(string title, Form form)
		{
			Text = title;
			_form = form;
			form.TopLevel = false;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Dock = DockStyle.Fill;
			Controls.Add(form);
			form.Visible = true;
		}

		public Form Control
		{
			get { return _form; }
		}

		/// <summary>
		/// Makes this page the selected tab of its TabControl.
		/// </summary>
		public new void Select()
		{
			if (Owner != null)
				Owner.SelectedTab = this;
		}
	}
}
