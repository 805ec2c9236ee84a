using System.Windows.Forms;
using Taskulon.Database;

namespace Taskulon5000
{
	/// <summary>
	/// Edits the priorities in place: title, colour (an HTML colour) and default; rows can be
	/// added (Add Priority) and deleted.
	/// </summary>
	public class EditPriorities : Form
	{
		public DataGridView grid;

		public EditPriorities(Tasks.PriorityDataTable priorities)
		{
			grid = new DataGridView();
			grid.Dock = DockStyle.Fill;
			grid.AutoGenerateColumns = false;
			// Mono's DataGridView throws when a row typed into its new-row line is committed to the
			// bound table, and Enter there adds blank rows, so rows are added by a button instead.
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = true;
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Title", HeaderText = "Title" });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ForeColor", HeaderText = "Colour" });
			grid.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "Default", HeaderText = "Default" });
			grid.DataSource = priorities;

			Button add = new Button();
			add.Text = "Add Priority";
			add.Dock = DockStyle.Bottom;
			add.Click += delegate
			{
				priorities.Rows.Add(null, "New Priority", "Black", false);
				grid.CurrentCell = grid.Rows[grid.Rows.Count - 1].Cells[0];
				grid.BeginEdit(true);
			};

			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.OK;
			close.Dock = DockStyle.Bottom;

			Text = "Edit Priorities";
			ClientSize = new System.Drawing.Size(340, 240);
			StartPosition = FormStartPosition.CenterScreen;
			CancelButton = close;
			Controls.Add(grid);
			Controls.Add(add);
			Controls.Add(close);
		}
	}
}
