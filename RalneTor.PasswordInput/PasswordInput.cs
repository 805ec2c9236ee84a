using System.Windows.Forms;

namespace RalneTor.PasswordInput
{
	/// <summary>
	/// Asks for a password in a masked box; OK and Cancel set the DialogResult.
	/// </summary>
	public class PasswordInput : Form
	{
		/// <summary>
		/// Public so the caller can read the typed text after ShowDialog returns.
		/// </summary>
		public TextBox textBox1;
		private Button buttonOK;
		private Button buttonCancel;

		public PasswordInput()
		{
			textBox1 = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();

			textBox1.Location = new System.Drawing.Point(12, 12);
			textBox1.Size = new System.Drawing.Size(200, 20);
			textBox1.UseSystemPasswordChar = true;

			buttonOK.Text = "OK";
			// With DialogResult set, a click closes the modal dialog with that result.
			// AcceptButton and CancelButton below map Enter and Escape to these buttons.
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(56, 40);

			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(137, 40);

			Text = "Password";
			ClientSize = new System.Drawing.Size(224, 72);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { textBox1, buttonOK, buttonCancel });
		}
	}
}
