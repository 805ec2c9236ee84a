using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Taskulon.TipOfTheDay
{
    /// <summary>
    /// "Did you know?": one tip at a time from the plugin's Tips.txt, Next going round them, and
    /// a box that turns the start-up tips on and off. It opens where it was last closed.
    /// </summary>
    public class TipForm : Form
    {
        private Tipoftheday_plugin.Prefrences _prefrences;
        private string[] _tips;
        private int _current;
        private Label label_tip;
        private CheckBox checkBox_showAtStart;
        private Button button_next;
        private Button button_close;

        public TipForm(Tipoftheday_plugin.Prefrences prefrences)
        {
            _prefrences = prefrences;
            // The resource name is the default namespace plus the file name. If the two differ the
            // stream is null and the reader throws.
            using (StreamReader reader = new StreamReader(typeof(TipForm).Assembly.GetManifestResourceStream("Taskulon.TipOfTheDay.Tips.txt")))
                _tips = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The start tip depends on the day, so it stays the same all day and moves one on each
            // day. With 20 tips, day 45 gives tip 5.
            _current = DateTime.Today.DayOfYear % _tips.Length;

            Label title = new Label();
            title.Text = "Did you know?";
            title.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            title.SetBounds(12, 9, 300, 24);
            label_tip = new Label();
            label_tip.SetBounds(12, 40, 300, 80);
            label_tip.Text = _tips[_current];
            checkBox_showAtStart = new CheckBox();
            checkBox_showAtStart.Text = "Show tips at start-up";
            checkBox_showAtStart.SetBounds(12, 130, 150, 22);
            checkBox_showAtStart.Checked = _prefrences.DidYouKnow;
            checkBox_showAtStart.CheckedChanged += new EventHandler(checkBox_showAtStart_CheckedChanged);
            button_next = new Button();
            button_next.Text = "Next";
            button_next.SetBounds(166, 129, 70, 23);
            button_next.Click += new EventHandler(button_next_Click);
            button_close = new Button();
            button_close.Text = "Close";
            button_close.DialogResult = DialogResult.OK;
            button_close.SetBounds(242, 129, 70, 23);

            Text = "Tip of the Day";
            ClientSize = new Size(324, 164);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // Without Manual the saved Location would be overridden by the default placement.
            StartPosition = FormStartPosition.Manual;
            Location = _prefrences.LocationTips;
            // Enter shows the next tip and Esc closes.
            AcceptButton = button_next;
            CancelButton = button_close;
            Controls.AddRange(new Control[] { title, label_tip, checkBox_showAtStart, button_next, button_close });
            FormClosed += new FormClosedEventHandler(TipForm_FormClosed);
        }

        private void button_next_Click(object sender, EventArgs e)
        {
            // The index wraps round. With 20 tips, 19 goes back to 0.
            _current = (_current + 1) % _tips.Length;
            label_tip.Text = _tips[_current];
        }

        private void checkBox_showAtStart_CheckedChanged(object sender, EventArgs e)
        {
            // The preference changes as soon as the box is ticked, not on Close.
            _prefrences.DidYouKnow = checkBox_showAtStart.Checked;
        }

        private void TipForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The position is saved on every close, however the form was closed, so it reopens in
            // the same place.
            _prefrences.LocationTips = Location;
        }
    }
}
