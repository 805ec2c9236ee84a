using System;
using System.Data;
using System.Windows.Forms;
using Taskulon.Database;

namespace Taskulon5000
{
	/// <summary>
	/// The history of one task: time, kind of entry and description, editable; rows can be
	/// deleted.
	/// </summary>
	public class frmEditHistory : Form
	{
		public DataGridView grid;

		public frmEditHistory(Tasks.TaskListRow task)
		{
			Tasks tasks = (Tasks)task.Table.DataSet;
			// Single quotes in the NodeID are doubled so the id stays one string literal in the
			// filter expression. CurrentRows keeps deleted rows out of the grid, and rows are
			// listed oldest first.
			DataView history = new DataView(tasks.TaskHistory, string.Format("NodeID='{0}'", task.NodeID.Replace("'", "''")), "Time ASC", DataViewRowState.CurrentRows);
			// History rows are added elsewhere; the view and the grid both refuse new rows here.
			history.AllowNew = false;

			// Lookup for the Type combo column: one row per WorkStatus value, so a stored int
			// shows as its status name.
			DataTable kinds = new DataTable();
			kinds.Columns.Add("Type", typeof(int));
			kinds.Columns.Add("Name", typeof(string));
			foreach (Types.WorkStatus status in Enum.GetValues(typeof(Types.WorkStatus)))
				kinds.Rows.Add((int)status, Types.StatusString(status));

			grid = new DataGridView();
			grid.Dock = DockStyle.Fill;
			grid.AutoGenerateColumns = false;
			grid.AllowUserToAddRows = false;
			// A row deleted in the grid is deleted through the view from TaskHistory itself.
			grid.AllowUserToDeleteRows = true;
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Time", HeaderText = "Time" });
			grid.Columns.Add(new DataGridViewComboBoxColumn { DataPropertyName = "Type", HeaderText = "Type", DataSource = kinds, ValueMember = "Type", DisplayMember = "Name" });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Description", HeaderText = "Description", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
			grid.DataSource = history;

			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.OK;
			close.Dock = DockStyle.Bottom;

			Text = "History: " + task.Title;
			ClientSize = new System.Drawing.Size(420, 260);
			StartPosition = FormStartPosition.CenterScreen;
			// Escape presses Close, so it too ends the dialog with OK.
			CancelButton = close;
			Controls.Add(grid);
			Controls.Add(close);
		}
	}
}
