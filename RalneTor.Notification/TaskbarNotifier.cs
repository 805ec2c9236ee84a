using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalneTor.Notification
{
	/// <summary>
	/// A borderless pop-up at the bottom right of the working area: it fades in, stays, fades out
	/// and closes. While _keepOpen is true it stays until it is clicked.
	/// </summary>
	public class TaskbarNotifier : Form
	{
		private enum States { Appearing, Visible, Disappearing }

		public bool _keepOpen;
		private Rectangle _titleRectangle;
		private Rectangle _contentRectangle;
		private string _title = "";
		private string _content = "";
		private Timer _timer = new Timer();
		private States _state;
		private int _timeToShow;
		private int _timeToStay;
		private int _timeToHide;
		private DateTime _stateStart;

		public TaskbarNotifier()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			DoubleBuffered = true;
			_timer.Interval = 20;
			_timer.Tick += new EventHandler(_timer_Tick);
			Click += new EventHandler(TaskbarNotifier_Click);
		}

		public Rectangle TitleRectangle
		{
			get { return _titleRectangle; }
			set { _titleRectangle = value; }
		}

		public Rectangle ContentRectangle
		{
			get { return _contentRectangle; }
			set { _contentRectangle = value; }
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// Draws bitmap as the background, with transparencyColor left transparent.
		/// </summary>
		public void SetBackgroundBitmap(Image bitmap, Color transparencyColor)
		{
			BackgroundImage = bitmap;
			Size = bitmap.Size;
			if (!transparencyColor.IsEmpty)
				TransparencyKey = transparencyColor;
		}

		/// <summary>
		/// Appears over timeToShow ms, stays timeToStay ms, disappears over timeToHide ms and
		/// closes.
		/// </summary>
		public void Show(string title, string content, int timeToShow, int timeToStay, int timeToHide)
		{
			_title = title;
			_content = content;
			_timeToShow = timeToShow;
			_timeToStay = timeToStay;
			_timeToHide = timeToHide;
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Location = new Point(area.Right - Width, area.Bottom - Height);
			Opacity = 0;
			SetState(States.Appearing);
			Show();
			_timer.Start();
		}

		private void SetState(States state)
		{
			_state = state;
			_stateStart = DateTime.Now;
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			double elapsed = (DateTime.Now - _stateStart).TotalMilliseconds;
			switch (_state)
			{
				case States.Appearing:
					Opacity = _timeToShow <= 0 ? 1 : Math.Min(1, elapsed / _timeToShow);
					if (elapsed >= _timeToShow)
						SetState(States.Visible);
					break;
				case States.Visible:
					if (!_keepOpen && elapsed >= _timeToStay)
						SetState(States.Disappearing);
					break;
				case States.Disappearing:
					Opacity = _timeToHide <= 0 ? 0 : Math.Max(0, 1 - elapsed / _timeToHide);
					if (elapsed >= _timeToHide)
					{
						// Mono refuses Close while another form is modal (.NET does not), so the
						// pop-up is disposed instead.
						_timer.Stop();
						Dispose();
					}
					break;
			}
		}

		private void TaskbarNotifier_Click(object sender, EventArgs e)
		{
			_keepOpen = false;
			SetState(States.Disappearing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Font bold = new Font(Font, FontStyle.Bold))
				e.Graphics.DrawString(_title, bold, SystemBrushes.ControlText, _titleRectangle);
			e.Graphics.DrawString(_content, Font, SystemBrushes.ControlText, _contentRectangle);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
