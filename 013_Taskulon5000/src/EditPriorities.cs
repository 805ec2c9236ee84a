using System.Windows.Forms;
using Taskulon.Database;

namespace Taskulon5000
{
	/// <summary>
	/// Edits the priorities in place: title, colour (an HTML colour) and default; rows can be
	/// added and deleted.
	/// </summary>
	public class EditPriorities : Form
	{
		public DataGridView grid;

		public EditPriorities(Tasks.PriorityDataTable priorities)
		{
			grid = new DataGridView();
			grid.Dock = DockStyle.Fill;
			grid.AutoGenerateColumns = false;
			grid.AllowUserToAddRows = true;
			grid.AllowUserToDeleteRows = true;
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Title", HeaderText = "Title" });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ForeColor", HeaderText = "Colour" });
			grid.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "Default", HeaderText = "Default" });
			grid.DataSource = priorities;

			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.OK;
			close.Dock = DockStyle.Bottom;

			Text = "Edit Priorities";
			ClientSize = new System.Drawing.Size(340, 240);
			StartPosition = FormStartPosition.CenterScreen;
			CancelButton = close;
			Controls.Add(grid);
			Controls.Add(close);
		}
	}
}
