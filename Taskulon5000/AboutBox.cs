using System.Reflection;
using System.Windows.Forms;

namespace Taskulon5000
{
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Label name = new Label();
			Label version = new Label();
			Button ok = new Button();

			name.Text = "Taskulon5000";
			name.Font = new System.Drawing.Font(Font.FontFamily, 12F, System.Drawing.FontStyle.Bold);
			name.SetBounds(12, 12, 240, 24);
			version.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			version.SetBounds(12, 40, 240, 20);
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(177, 68, 75, 23);

			Text = "About Taskulon5000";
			ClientSize = new System.Drawing.Size(264, 103);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = ok;
			// OK is both Accept and Cancel button, so Enter, Esc and OK all close with OK.
			CancelButton = ok;
			Controls.AddRange(new Control[] { name, version, ok });
		}
	}
}
