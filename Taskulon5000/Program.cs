using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Taskulon5000
{
	public static class Program
	{
		private const int EvaluationDays = 30;

		/// <summary>
		/// The folder of settings.xml, of the registration and of the evaluation's start.
		/// </summary>
		public static string _dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Taskulon5000");

		/// <summary>
		/// Days left of the evaluation; 0 when registered.
		/// </summary>
		public static int evalDaysLeft;

		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			if (!CheckEvaluation())
				return;
			Application.Run(new Main(args));
		}

		/// <summary>
		/// True when Taskulon5000 may start: registered (evalDaysLeft 0), or within the evaluation
		/// counted from the first start (evalDaysLeft the days left). When the evaluation is over
		/// and nothing valid is registered it shows Registration and returns false.
		/// </summary>
		public static bool CheckEvaluation()
		{
			Directory.CreateDirectory(_dataPath);
			if (Registration.IsRegistered())
			{
				evalDaysLeft = 0;
				return true;
			}
			string startFile = Path.Combine(_dataPath, "evaluation.dat");
			if (!File.Exists(startFile))
				File.WriteAllText(startFile, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
			DateTime start = DateTime.Parse(File.ReadAllText(startFile).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			evalDaysLeft = Math.Min(EvaluationDays, EvaluationDays - (int)Math.Floor((DateTime.Now - start).TotalDays));
			if (evalDaysLeft > 0)
				return true;
			evalDaysLeft = 0;
			Registration registration = new Registration();
			if (registration.ShowDialog() == DialogResult.Yes)
				MessageBox.Show("Thank you for registering.  Please restart Taskulon5000.", "Taskulon5000");
			return false;
		}
	}
}
