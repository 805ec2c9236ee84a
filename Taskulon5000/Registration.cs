using System;
using System.IO;
using System.Windows.Forms;

namespace Taskulon5000
{
	/// <summary>
	/// Takes a name and a registration code, checks them with Key and stores them in the data
	/// folder; closes with Yes once a valid pair is stored.
	/// </summary>
	public class Registration : Form
	{
		public TextBox textBox_name;
		public TextBox textBox_code;
		public Button btn_Register;
		private Button btn_Cancel;

		public Registration()
		{
			textBox_name = new TextBox();
			textBox_code = new TextBox();
			btn_Register = new Button();
			btn_Cancel = new Button();
			Label labelName = new Label();
			Label labelCode = new Label();

			labelName.Text = "Name:";
			labelName.SetBounds(12, 15, 80, 20);
			textBox_name.SetBounds(95, 12, 200, 20);
			labelCode.Text = "Registration code:";
			labelCode.SetBounds(12, 43, 80, 28);
			textBox_code.SetBounds(95, 40, 200, 20);
			btn_Register.Text = "Register";
			btn_Register.SetBounds(139, 72, 75, 23);
			btn_Register.Click += new EventHandler(btn_Register_Click);
			btn_Cancel.Text = "Cancel";
			btn_Cancel.DialogResult = DialogResult.Cancel;
			btn_Cancel.SetBounds(220, 72, 75, 23);

			Text = "Taskulon5000 Registration";
			ClientSize = new System.Drawing.Size(307, 107);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = btn_Register;
			CancelButton = btn_Cancel;
			Controls.AddRange(new Control[] { labelName, textBox_name, labelCode, textBox_code, btn_Register, btn_Cancel });
		}

		private static string RegistrationFile
		{
			get { return Path.Combine(Program._dataPath, "registration.dat"); }
		}

		/// <summary>
		/// A code is valid when neither it nor the name is empty and it is the name's regCode.
		/// </summary>
		private static bool IsValid(string name, string code)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(code))
				return false;
			Key key = new Key();
			key.String = name;
			return code == key.regCode();
		}

		/// <summary>
		/// Whether the registration stored in the data folder is valid.
		/// </summary>
		internal static bool IsRegistered()
		{
			if (!File.Exists(RegistrationFile))
				return false;
			string[] lines = File.ReadAllLines(RegistrationFile);
			return lines.Length >= 2 && IsValid(lines[0], lines[1]);
		}

		private void btn_Register_Click(object sender, EventArgs e)
		{
			string name = textBox_name.Text.Trim();
			string code = textBox_code.Text.Trim().ToUpperInvariant();
			if (!IsValid(name, code))
			{
				MessageBox.Show("The registration code is not valid for this name.", "Taskulon5000 Registration");
				return;
			}
			File.WriteAllLines(RegistrationFile, new string[] { name, code });
			DialogResult = DialogResult.Yes;
		}
	}
}
