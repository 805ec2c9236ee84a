using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using RalneTor.FTP;
using Taskulon.Database;
using Taskulon.PluginInterface;

namespace Taskulon.TaskNetworking
{
	/// <summary>
	/// The Send/View Tasks tab: the tasks that came over the network, and sending one of the
	/// list's tasks to another user (STOR PTKS, in the layout GTKS delivers, USER naming the
	/// receiver). Sending is available while the plugin's menu is enabled, that is while
	/// networking is on.
	/// </summary>
	public class PForm : Form
	{
		private ITaskulon _taskulon;
		private RalneTor.IconMenuItem.MenuItem _menuItem;
		private TaskNetworkingPlugin.Prefrences _prefrences;
		private ListView listView_received;
		private ComboBox comboBox_task;
		private TextBox textBox_user;
		private Button button_send;

		public PForm(ITaskulon taskulon, RalneTor.IconMenuItem.MenuItem menuItem, TaskNetworkingPlugin.Prefrences prefrences)
		{
			_taskulon = taskulon;
			_menuItem = menuItem;
			_prefrences = prefrences;

			listView_received = new ListView();
			listView_received.View = View.Details;
			listView_received.FullRowSelect = true;
			listView_received.Dock = DockStyle.Fill;
			listView_received.Columns.Add("Task", 90);
			listView_received.Columns.Add("From", 60);
			listView_received.Columns.Add("Due", 70);

			Panel send = new Panel();
			send.Dock = DockStyle.Bottom;
			send.Height = 110;
			Label sendLabel = new Label();
			sendLabel.Text = "Send a task to:";
			sendLabel.SetBounds(4, 6, 150, 16);
			textBox_user = new TextBox();
			textBox_user.SetBounds(4, 24, 150, 20);
			comboBox_task = new ComboBox();
			comboBox_task.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox_task.DisplayMember = "Title";
			comboBox_task.SetBounds(4, 50, 150, 21);
			button_send = new Button();
			button_send.Text = "Send";
			button_send.SetBounds(4, 78, 75, 23);
			button_send.Click += new EventHandler(button_send_Click);
			send.Controls.AddRange(new Control[] { sendLabel, textBox_user, comboBox_task, button_send });

			Text = "Send/View Tasks";
			Controls.Add(listView_received);
			Controls.Add(send);
			VisibleChanged += new EventHandler(PForm_VisibleChanged);
		}

		private void PForm_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
				RefreshView();
		}

		/// <summary>
		/// Fills the received list (title, the sender from the [FROM] line Client writes, due
		/// date) and the tasks that can be sent.
		/// </summary>
		public void RefreshView()
		{
			listView_received.Items.Clear();
			comboBox_task.Items.Clear();
			foreach (Tasks.TaskListRow row in _taskulon.TasksDB.TaskList.Select("", "SortOrder ASC"))
			{
				comboBox_task.Items.Add(row);
				if (!row.Downloaded)
					continue;
				int from = row.Description.LastIndexOf("[FROM]");
				string sender = from < 0 ? "" : row.Description.Substring(from + "[FROM]".Length).Trim();
				string due = row.DueDate == row.CreatedOn ? "" : row.DueDate.ToString("g");
				listView_received.Items.Add(new ListViewItem(new string[] { row.Title, sender, due }));
			}
			button_send.Enabled = _menuItem.Enabled;
		}

		private void button_send_Click(object sender, EventArgs e)
		{
			Tasks.TaskListRow row = comboBox_task.SelectedItem as Tasks.TaskListRow;
			if (row == null || textBox_user.Text.Trim() == "")
			{
				MessageBox.Show("Choose a task and the user to send it to.", "Taskulon5000 Task Networking");
				return;
			}
			string file = Path.GetTempFileName();
			try
			{
				XmlTextWriter xmlOut = new XmlTextWriter(file, Encoding.UTF8);
				xmlOut.WriteStartDocument(true);
				xmlOut.WriteStartElement("Tasks");
				xmlOut.WriteStartElement("Task");
				xmlOut.WriteElementString("USER", textBox_user.Text.Trim());
				xmlOut.WriteElementString("ID", row.NodeID);
				xmlOut.WriteElementString("DATE", row.CreatedOn.ToString("o", CultureInfo.InvariantCulture));
				xmlOut.WriteElementString("TITLE", row.Title);
				xmlOut.WriteElementString("DESC", row.Description);
				xmlOut.WriteElementString("DUEBY", row.DueDate.ToString("o", CultureInfo.InvariantCulture));
				xmlOut.WriteElementString("ESTHOURS", ((byte)Math.Min(255, Math.Round(row.EstWorkHours))).ToString());
				// The receiver reads 1 as its first (highest) priority, 2 as its last (lowest) and
				// any other value as its default.
				DataRowCollection priorities = _taskulon.TasksDB.Priority.Rows;
				int priority = row.IsNull("Priority") ? -1 : priorities.IndexOf(row.PriorityRow);
				xmlOut.WriteElementString("PRIORITY", priority == 0 ? "1" : priority > 0 && priority == priorities.Count - 1 ? "2" : "0");
				xmlOut.WriteElementString("COMPLETE", row.Checked.ToString());
				xmlOut.WriteEndElement();
				xmlOut.WriteEndElement();
				xmlOut.Close();

				FTPClient client = new FTPClient(_prefrences.Host, _prefrences.Port, 5000);
				client.Login(_prefrences.UserName, _prefrences.Password.Password);
				client.TransferMode = TransferMode.BINARY;
				client.DataMode = DataMode.PASV;
				client.SendSTOR("PTKS", file);
				client.SendQUIT();
				MessageBox.Show(string.Format("\"{0}\" was sent to {1}.", row.Title, textBox_user.Text.Trim()), "Taskulon5000 Task Networking");
			}
			catch (Exception ex)
			{
				MessageBox.Show("The task could not be sent:" + Environment.NewLine + Environment.NewLine + ex.Message, "Taskulon5000 Task Networking");
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
