using System.Windows.Forms;

namespace Taskulon.PublishHTML
{
	/// <summary>
	/// The progress window of an upload: what is being sent and how far it has got.
	/// </summary>
	public class UploadProgress : Form
	{
		public Label label_statusText;
		public ProgressBar progressBar1;

		public UploadProgress()
		{
			label_statusText = new Label();
			label_statusText.SetBounds(12, 9, 300, 45);
			progressBar1 = new ProgressBar();
			progressBar1.SetBounds(12, 60, 300, 20);

			Text = "Taskulon5000 Publish HTML";
			ClientSize = new System.Drawing.Size(324, 92);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.AddRange(new Control[] { label_statusText, progressBar1 });
		}
	}
}
