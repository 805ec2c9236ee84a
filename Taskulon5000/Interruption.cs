using System.Windows.Forms;

namespace Taskulon5000
{
	/// <summary>
	/// Asks for the description of a history entry: OK adds it, Cancel does not.
	/// </summary>
	public class Interruption : Form
	{
		/// <summary>
		/// Public because the caller sets the prompt and the OK caption, which has no text here.
		/// </summary>
		public Label label1;
		public TextBox description;
		public Button btn_OK;
		private Button btn_Cancel;

		public Interruption()
		{
			label1 = new Label();
			description = new TextBox();
			btn_OK = new Button();
			btn_Cancel = new Button();

			label1.SetBounds(12, 9, 280, 20);
			description.Multiline = true;
			description.ScrollBars = ScrollBars.Vertical;
			description.SetBounds(12, 32, 280, 80);
			btn_OK.DialogResult = DialogResult.OK;
			btn_OK.SetBounds(92, 120, 120, 23);
			btn_Cancel.Text = "Cancel";
			// Esc and Cancel close with Cancel. Only OK's result tells the caller to add the
			// entry.
			btn_Cancel.DialogResult = DialogResult.Cancel;
			btn_Cancel.SetBounds(217, 120, 75, 23);

			ClientSize = new System.Drawing.Size(304, 155);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			CancelButton = btn_Cancel;
			Controls.AddRange(new Control[] { label1, description, btn_OK, btn_Cancel });
		}
	}
}
