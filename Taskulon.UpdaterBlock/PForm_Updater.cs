/*
 * Shows a two-tab window listing the installed components and the offered updates or plugins, and
 * downloads the ones the user checks. The Update click pushes each checked item's Tag onto a
 * stack. NextFile then pops one entry and starts an asynchronous download into temp\. The
 * completion handler checks that file's MD5 and calls NextFile again, so downloads run one after
 * another. After the stack empties with at least one verified file, helper files are written out,
 * wait.bat is started, ShutDownTaskulon is raised and the form closes.
 */
namespace Taskulon.UpdaterBlock
{
	using System.Diagnostics;

	using System.Windows.Forms;


	public class PForm_Updater : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Main Components", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Plugins", System.Windows.Forms.HorizontalAlignment.Left);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PForm_Updater));
			this.tabPage_Current = new System.Windows.Forms.TabPage();
			this.labelCurrent = new System.Windows.Forms.Label();
			this.listViewCurrent = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tabPage_Updates = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.progressBarUpdates = new System.Windows.Forms.ProgressBar();
			this.listViewUpdates = new System.Windows.Forms.ListView();
			this.component = new System.Windows.Forms.ColumnHeader();
			this.version = new System.Windows.Forms.ColumnHeader();
			this.labelUpdates = new System.Windows.Forms.Label();
			this.buttonUpdates = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_Current.SuspendLayout();
			this.tabPage_Updates.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabPage_Current
			// 
			this.tabPage_Current.Controls.Add(this.listViewCurrent);
			this.tabPage_Current.Controls.Add(this.labelCurrent);
			this.tabPage_Current.Location = new System.Drawing.Point(4, 22);
			this.tabPage_Current.Name = "tabPage_Current";
			this.tabPage_Current.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Current.Size = new System.Drawing.Size(401, 278);
			this.tabPage_Current.TabIndex = 1;
			this.tabPage_Current.Text = "Current Components";
			this.tabPage_Current.UseVisualStyleBackColor = true;
			// 
			// labelCurrent
			// 
			this.labelCurrent.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelCurrent.Location = new System.Drawing.Point(3, 3);
			this.labelCurrent.Name = "labelCurrent";
			this.labelCurrent.Size = new System.Drawing.Size(395, 20);
			this.labelCurrent.TabIndex = 8;
			this.labelCurrent.Text = "These are components you currently have installed.";
			this.labelCurrent.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// listViewCurrent
			// 
			this.listViewCurrent.Columns.AddRange(
				new System.Windows.Forms.ColumnHeader[]
					{
						this.columnHeader3,
						this.columnHeader4});
			this.listViewCurrent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewCurrent.FullRowSelect = true;
			this.listViewCurrent.GridLines = true;
			this.listViewCurrent.Location = new System.Drawing.Point(3, 23);
			this.listViewCurrent.MultiSelect = false;
			this.listViewCurrent.Name = "listViewCurrent";
			this.listViewCurrent.ShowGroups = false;
			this.listViewCurrent.Size = new System.Drawing.Size(395, 252);
			this.listViewCurrent.TabIndex = 7;
			this.listViewCurrent.UseCompatibleStateImageBehavior = false;
			this.listViewCurrent.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Component";
			this.columnHeader3.Width = 217;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Version";
			this.columnHeader4.Width = 127;
			// 
			// tabPage_Updates
			// 
			this.tabPage_Updates.Controls.Add(this.tableLayoutPanel2);
			this.tabPage_Updates.Location = new System.Drawing.Point(4, 22);
			this.tabPage_Updates.Name = "tabPage_Updates";
			this.tabPage_Updates.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Updates.Size = new System.Drawing.Size(401, 278);
			this.tabPage_Updates.TabIndex = 0;
			this.tabPage_Updates.Text = "Updates";
			this.tabPage_Updates.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(
				new System.Windows.Forms.ColumnStyle(
					System.Windows.Forms.SizeType.Percent,
					75.70621F));
			this.tableLayoutPanel2.ColumnStyles.Add(
				new System.Windows.Forms.ColumnStyle(
					System.Windows.Forms.SizeType.Percent,
					24.29379F));
			this.tableLayoutPanel2.Controls.Add(this.buttonUpdates, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.labelUpdates, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.listViewUpdates, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.progressBarUpdates, 0, 2);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(
				new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 8.372093F));
			this.tableLayoutPanel2.RowStyles.Add(
				new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 91.62791F));
			// Mono draws no text on a button under 22 pixels high, so the row is one pixel taller.
			this.tableLayoutPanel2.RowStyles.Add(
				new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(395, 272);
			this.tableLayoutPanel2.TabIndex = 12;
			// 
			// progressBarUpdates
			// 
			this.progressBarUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBarUpdates.Location = new System.Drawing.Point(3, 247);
			this.progressBarUpdates.Name = "progressBarUpdates";
			this.progressBarUpdates.Size = new System.Drawing.Size(293, 22);
			this.progressBarUpdates.TabIndex = 9;
			// 
			// listViewUpdates
			// 
			this.listViewUpdates.CheckBoxes = true;
			this.listViewUpdates.Columns.AddRange(
				new System.Windows.Forms.ColumnHeader[]
					{
						this.component,
						this.version});
			this.tableLayoutPanel2.SetColumnSpan(this.listViewUpdates, 2);
			this.listViewUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewUpdates.GridLines = true;
			listViewGroup1.Header = "Main Components";
			listViewGroup1.Name = "main_components";
			listViewGroup2.Header = "Plugins";
			listViewGroup2.Name = "plugins";
			this.listViewUpdates.Groups.AddRange(
				new System.Windows.Forms.ListViewGroup[] { listViewGroup1, listViewGroup2 });
			this.listViewUpdates.Location = new System.Drawing.Point(3, 23);
			this.listViewUpdates.Name = "listViewUpdates";
			this.listViewUpdates.Size = new System.Drawing.Size(389, 218);
			this.listViewUpdates.TabIndex = 11;
			this.listViewUpdates.UseCompatibleStateImageBehavior = false;
			this.listViewUpdates.View = System.Windows.Forms.View.Details;
			// 
			// component
			// 
			this.component.Text = "Component";
			this.component.Width = 208;
			// 
			// version
			// 
			this.version.Text = "Version";
			this.version.Width = 127;
			// 
			// labelUpdates
			// 
			this.tableLayoutPanel2.SetColumnSpan(this.labelUpdates, 2);
			this.labelUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelUpdates.Location = new System.Drawing.Point(3, 0);
			this.labelUpdates.Name = "labelUpdates";
			this.labelUpdates.Size = new System.Drawing.Size(389, 20);
			this.labelUpdates.TabIndex = 10;
			this.labelUpdates.Text = "The following updates are available.";
			this.labelUpdates.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// buttonUpdates
			// 
			this.buttonUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonUpdates.Location = new System.Drawing.Point(302, 247);
			this.buttonUpdates.Name = "buttonUpdates";
			this.buttonUpdates.Size = new System.Drawing.Size(90, 22);
			this.buttonUpdates.TabIndex = 8;
			this.buttonUpdates.Text = "Update";
			this.buttonUpdates.UseVisualStyleBackColor = true;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage_Updates);
			this.tabControl1.Controls.Add(this.tabPage_Current);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(409, 304);
			this.tabControl1.TabIndex = 5;
			// 
			// PForm_Updater
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(409, 304);
			this.Controls.Add(this.tabControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PForm_Updater";
			this.Text = "Taskulon Updater";
			this.tabPage_Current.ResumeLayout(false);
			this.tabPage_Updates.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TabPage tabPage_Current;
		/// <summary>
		/// Public so code outside the form can fill it with installed components; nothing in this
		/// class adds items to it.
		/// </summary>
		public System.Windows.Forms.ListView listViewCurrent;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label labelCurrent;
		private System.Windows.Forms.TabPage tabPage_Updates;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button buttonUpdates;
		public System.Windows.Forms.ListView listViewUpdates;
		private System.Windows.Forms.ColumnHeader component;
		private System.Windows.Forms.ColumnHeader version;
		private System.Windows.Forms.ProgressBar progressBarUpdates;
		private System.Windows.Forms.TabControl tabControl1;

		/// <summary>
		/// Raised after wait.bat has been started and just before the form closes.
		/// </summary>
		public event System.EventHandler ShutDownTaskulon;


		/// <summary>
		/// pid is passed to wait.bat as its only argument; type picks between plugin wording and
		/// update wording.
		/// </summary>
		public PForm_Updater(int pid, UPDATE_TYPE type)
		{
			this._type = type;
			this._pid = pid;

			// This must run first, because the code below sets texts and handlers on the controls
			// it creates.
			this.InitializeComponent();

			// temp is relative to the current working directory; the helper files written later
			// land in that directory too.
			if (!System.IO.Directory.Exists("temp"))
			{
				System.IO.Directory.CreateDirectory("temp");
			}
			this._files = new System.Collections.ArrayList();

			this._client = new System.Net.WebClient();
			this._client.BaseAddress = "https://updates.example/taskulon/files/";
			this._fileStack = new System.Collections.Stack();

			this._client.DownloadProgressChanged += this._client_DownloadProgressChanged;
			this._client.DownloadFileCompleted += this._client_DownloadFileCompleted;
			this.buttonUpdates.Click += this.buttonUpdates_Click;
			this.Load += this.PForm_Updater_Load;

			// DownloadProgressChanged reports 0 to 100 for each download, so the bar shows one
			// file's progress, not the whole batch.
			this.progressBarUpdates.Maximum = 100;

			#region Custom updating/plugin download window

			if (this._type == UPDATE_TYPE.PLUGINS)
			{
				this.labelUpdates.Text = "The following new plugins are available";
				this.buttonUpdates.Text = "Download";
				this.tabPage_Updates.Text = "Plugins";
				this.version.Text = "Description";
			}
			else
			{
				this.labelUpdates.Text = "The following updates are available";
				this.buttonUpdates.Text = "Update";
				this.tabPage_Updates.Text = "Updates";
				this.version.Text = "Version";
			}

			#endregion
		}

		/// <summary>
		/// The address the files and the update list are read from: the updater's setting.
		/// </summary>
		public string BaseAddress
		{
			get { return this._client.BaseAddress; }
			set { this._client.BaseAddress = value; }
		}

		private void OnShutDown(System.EventArgs e)
		{
			// The null check is needed because raising an event with no handlers would throw.
			if (this.ShutDownTaskulon != null)
			{
				this.ShutDownTaskulon(this, e);
			}
		}


		/// <summary>
		/// Runs once each asynchronous download ends; e.UserState is the DownloadObject that
		/// NextFile passed to DownloadFileAsync.
		/// </summary>
		private void _client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			bool failed = e.Error != null || e.Cancelled;
			if (!failed && this.CheckFile(e.UserState as DownloadObject))
			{
				// Only a verified file is counted. Calling NextFile here starts the next download,
				// which chains the downloads without a loop.
				this._downloadedFiles++;
				this.NextFile();
			}
			else
			{
				// The refused file goes, or the next hand-over would unpack it from temp\ too. A
				// download that failed or was cancelled is said as such, not as a failed check.
				System.IO.File.Delete(System.IO.Path.GetFullPath("temp\\" + ((DownloadObject)e.UserState).URI));
				// Zeroing the count and emptying the stack ends this run, while the form stays
				// open so the user can click again.
				this._downloadedFiles = 0;
				this._fileStack.Clear();

				System.Windows.Forms.MessageBox.Show(failed
					? "Problem Downloading Files... Try again later" + (e.Error != null ? System.Environment.NewLine + System.Environment.NewLine + e.Error.Message : "")
					: "Downloaded file security check failed!  Please contact Fernhill Labs support.");
			}
		}

		/// <summary>
		/// Gives MD5Check the full path NextFile downloaded to and the expected MD5 from the
		/// DownloadObject, and returns Verify's result unchanged.
		/// </summary>
		private bool CheckFile(DownloadObject downloadObject)
		{
			// A full path: Mono's File.Exists maps the backslash only in one.
			MD5Check c = new MD5Check(System.IO.Path.GetFullPath("temp\\" + downloadObject.URI), downloadObject.MD5);

			return c.Verify();
		}


		private void NextFile()
		{
			if (this._fileStack.Count > 0)
			{
				// Stack order: items checked top to bottom as A, B, C are pushed in that order and
				// then downloaded as C, B, A.
				DownloadObject _do = this._fileStack.Pop() as DownloadObject;
				this._files.Add("temp\\" + _do.URI);

				try
				{
					// The address is built by joining two strings, so BaseAddress must end in a
					// slash: a base ending in "/files/" plus "a.zip" gives ".../files/a.zip".
					this._client.DownloadFileAsync(new System.Uri(this._client.BaseAddress + _do.URI), "temp\\" + _do.URI, _do);
				}
				catch (System.Net.WebException we)
				{
					// A throw here means the download never started, so no completion event will
					// fire; the queue is dropped in this handler instead.
					System.Windows.Forms.MessageBox.Show(
						"Problem Downloading Files... Try again later" + System.Environment.NewLine + System.Environment.NewLine + we.Message);
					this._files.Clear();
					this._fileStack.Clear();
				}
				catch (System.InvalidOperationException ie)
				{
					System.Windows.Forms.MessageBox.Show(
						"Problem Downloading Files... Try again later" + System.Environment.NewLine + System.Environment.NewLine + ie.Message);
					this._files.Clear();
					this._fileStack.Clear();
				}
				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(
						"Problem Downloading Files... Try again later" + System.Environment.NewLine + System.Environment.NewLine + ex.Message);
					this._files.Clear();
					this._fileStack.Clear();
				}
			}
			else
			{
				if (this._downloadedFiles > 0)
				{
					System.Windows.Forms.MessageBox.Show("Taskulon5000 needs to be closed to finish updating.  Please save your changes.");
					// The helpers are written and wait.bat is started before listeners are told to
					// shut down and the form closes.
					this.WaitStart();
					this.OnShutDown(new System.EventArgs());
					this.Close();
				}
				else
				{
					// An empty stack with no verified file, such as an Update click with nothing
					// checked, only closes the form.
					this.Close();
				}
			}
		}

		private void _client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			// Refresh repaints the bar immediately rather than waiting for the next paint.
			this.progressBarUpdates.Value = e.ProgressPercentage;
			this.progressBarUpdates.Refresh();
		}

		private void buttonUpdates_Click(object sender, System.EventArgs e)
		{
			// A second click while a download runs would queue the files again and stop it.
			if (this._client.IsBusy)
				return;

			// Only checked items are queued. Each Tag must hold a DownloadObject, because NextFile
			// casts it with "as" and then reads its URI.
			System.Collections.IEnumerator en = this.listViewUpdates.Items.GetEnumerator();

			while (en.MoveNext())
			{
				ListViewItem item = (ListViewItem)en.Current;
				if (item.Checked)
				{
					this._fileStack.Push(item.Tag);
				}
			}

			this.NextFile();
		}

		/// <summary>
		/// Writes five helper files into the working directory, and FileMode.Create overwrites any
		/// earlier copies. It then starts wait.bat hidden, with the stored process id as its
		/// argument; Process.Start returns without waiting for the script.
		/// </summary>
		private void WaitStart()
		{
			using (System.IO.FileStream fs = new System.IO.FileStream("ICSharpCode.SharpZipLib.dll", System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				using (System.IO.BinaryWriter b = new System.IO.BinaryWriter(fs))
				{
					b.Write(global::Taskulon.UpdaterBlock.Resources.ICSharpCode_SharpZipLib);
				}
			}
			using (System.IO.FileStream fs = new System.IO.FileStream("RalneTor.WaitForExit.exe", System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				using (System.IO.BinaryWriter b = new System.IO.BinaryWriter(fs))
				{
					b.Write(global::Taskulon.UpdaterBlock.Resources.RalneTor_WaitForExit);
				}
			}
			using (System.IO.FileStream fs = new System.IO.FileStream("wait.bat", System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				using (System.IO.StreamWriter b = new System.IO.StreamWriter(fs))
				{
					b.Write(global::Taskulon.UpdaterBlock.Resources.wait);
				}
			}
			using (System.IO.FileStream fs = new System.IO.FileStream("copy_files.bat", System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				using (System.IO.StreamWriter b = new System.IO.StreamWriter(fs))
				{
					b.Write(global::Taskulon.UpdaterBlock.Resources.copy_files);
					b.WriteLine();
					// Adds a last line to the script, "start /wait" on the extracted wait program
					// with the arguments temp and .\Taskulon5000.exe.
					b.WriteLine(@"start /wait RalneTor.WaitForExit.exe {0} {1}", "temp", ".\\Taskulon5000.exe");
				}
			}
			using (System.IO.FileStream fs = new System.IO.FileStream("cleanup.bat", System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				using (System.IO.StreamWriter b = new System.IO.StreamWriter(fs))
				{
					b.Write(global::Taskulon.UpdaterBlock.Resources.cleanup);
				}
			}

			ProcessStartInfo psi = new ProcessStartInfo("wait.bat");
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			psi.Arguments = this._pid.ToString();
			psi.CreateNoWindow = true;
			System.Diagnostics.Process.Start(psi);
		}

		/// <summary>
		/// Runs when the form loads, so the caller must fill listViewUpdates before showing it. An
		/// empty list swaps the label for a zero-count message that matches the type.
		/// </summary>
		private void PForm_Updater_Load(object sender, System.EventArgs e)
		{
			if (this.listViewUpdates.Items.Count == 0)
			{
				if (this._type == UPDATE_TYPE.PLUGINS)
				{
					this.labelUpdates.Text = "There are 0 new plugins available";
				}
				else
				{
					this.labelUpdates.Text = "There are currently 0 components that need to be updated";
				}
			}
		}

		#region Private Fields

		/// <summary>
		/// Holds the pending DownloadObjects: the click fills it, NextFile drains it, and any
		/// failure clears it.
		/// </summary>
		private System.Collections.Stack _fileStack;
		private System.Net.WebClient _client;

		/// <summary>
		/// Counts the files verified in the current run; NextFile uses it to choose between
		/// starting the helper scripts and simply closing.
		/// </summary>
		private int _downloadedFiles;
		private System.Collections.ArrayList _files;
		/// <summary>
		/// The process id given to the constructor, used only as wait.bat's argument.
		/// </summary>
		private int _pid;

		private UPDATE_TYPE _type;

		/// <summary>
		/// Public, like the two list views, so code outside the form can set its text.
		/// </summary>
		public System.Windows.Forms.Label labelUpdates;

		#endregion
	}
}
