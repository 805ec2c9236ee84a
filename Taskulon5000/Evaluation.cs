using System;
using System.Windows.Forms;

namespace Taskulon5000
{
	/// <summary>
	/// The evaluation prompt: the days left, Continue (No) and Register (Yes once registered).
	/// </summary>
	public class Evaluation : Form
	{
		/// <summary>
		/// Public so the caller writes the number of days.
		/// </summary>
		public Label evalDays;
		private Button btn_Continue;
		private Button btn_Register;

		public Evaluation()
		{
			Label text = new Label();
			Label days = new Label();
			evalDays = new Label();
			btn_Continue = new Button();
			btn_Register = new Button();

			text.Text = "Thank you for evaluating Taskulon5000.";
			text.SetBounds(12, 12, 260, 20);
			days.Text = "Days left in your evaluation:";
			days.SetBounds(12, 38, 160, 20);
			evalDays.SetBounds(175, 38, 60, 20);
			btn_Register.Text = "Register";
			btn_Register.SetBounds(116, 68, 75, 23);
			btn_Register.Click += new EventHandler(btn_Register_Click);
			btn_Continue.Text = "Continue";
			// Continue and Esc give No. The title-bar close gives Cancel. Only a completed
			// registration gives Yes.
			btn_Continue.DialogResult = DialogResult.No;
			btn_Continue.SetBounds(197, 68, 75, 23);

			Text = "Taskulon5000 Evaluation";
			ClientSize = new System.Drawing.Size(284, 103);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = btn_Continue;
			CancelButton = btn_Continue;
			Controls.AddRange(new Control[] { text, days, evalDays, btn_Continue, btn_Register });
		}

		private void btn_Register_Click(object sender, EventArgs e)
		{
			Registration registration = new Registration();
			// Setting DialogResult closes the modal form. Any other result from Registration
			// leaves this prompt open.
			if (registration.ShowDialog(this) == DialogResult.Yes)
				DialogResult = DialogResult.Yes;
		}
	}
}
