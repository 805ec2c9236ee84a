using System.Windows.Forms;
using Taskulon.PluginInterface;

namespace Taskulon5000
{
	/// <summary>
	/// One page per options object, Taskulon5000's own and each plugin's, each a PropertyGrid;
	/// OK and Cancel close with their DialogResult.
	/// </summary>
	public class Options : Form
	{
		/// <summary>
		/// The grids write each change straight into the options objects. Cancel only closes and
		/// does not undo them.
		/// </summary>
		public Options(ITaskulon taskulon)
		{
			TabControl pages = new TabControl();
			pages.Dock = DockStyle.Fill;
			AddPage(pages, "Taskulon5000", taskulon.Options);
			foreach (IPlugin plugin in taskulon.Plugins)
			{
				// Plugins without options get no page.
				if (plugin.Options != null)
					AddPage(pages, plugin.Title, plugin.Options);
			}

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 35;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			// The flow is right to left, so Cancel, added first, sits rightmost with OK to its
			// left.
			buttons.Controls.AddRange(new Control[] { cancel, ok });

			Text = "Taskulon5000 Options";
			ClientSize = new System.Drawing.Size(320, 400);
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(pages);
			// Docking goes in reverse order of addition. The bottom strip, added last, takes its
			// space first, and the tabs fill what is left.
			Controls.Add(buttons);
		}

		private static void AddPage(TabControl pages, string title, object options)
		{
			TabPage page = new TabPage(title);
			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.SelectedObject = options;
			page.Controls.Add(grid);
			pages.TabPages.Add(page);
		}
	}
}
