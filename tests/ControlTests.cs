using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalneTor.Common;
using RalneTor.Notification;
using Xunit;

namespace Taskulon.Tests
{
	public class ControlTests
	{
		[Fact]
		public void AppBarFormDocksOnTheLeftEdgeAtFullHeight()
		{
			using (RalneTor.AppBar.Form form = new RalneTor.AppBar.Form())
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Bounds = new Rectangle(300, 200, 180, 300);
				form.InitialDock = ABE_FLAGS.LEFT;
				form.Show();
				// The condition is never true, so this just runs the message loop for 300 ms to
				// let the docking take effect.
				Helpers.Pump(() => false, 300);

				Rectangle area = Screen.FromControl(form).WorkingArea;
				// Docked at the left edge, the form keeps its width of 180 and takes the full
				// working-area height. UnDockedSize still holds the size from before docking.
				Assert.Equal(new Rectangle(area.Left, area.Top, 180, area.Height), form.Bounds);
				Assert.Equal(new Size(180, 300), form.UnDockedSize);
				Assert.Equal(1, form.GetWindowVisibleState(form.Handle, 0, 0));
				form.Hide();
				Assert.Equal(0, form.GetWindowVisibleState(form.Handle, 0, 0));
			}
		}

		[Fact]
		public void SimpleFormKeepsItsMinimumWidthAtTheDraggedRightEdge()
		{
			using (RalneTor.SimpleForm.Form form = new RalneTor.SimpleForm.Form())
			{
				form.SideOfSize = RalneTor.SimpleForm.Form.SizeSide.TOP;
				form.MinSizeEX = new Size(200, 0);
				// Unmanaged RECT passed as the WM_SIZING lParam; the form edits it in place, and
				// it is read back before the memory is freed.
				IntPtr sizing = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECT)));
				Marshal.StructureToPtr(new RECT { left = 100, top = 0, right = 150, bottom = 100 }, sizing, false);
				// WndProc is protected, so it is reached through reflection.
				typeof(RalneTor.SimpleForm.Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] { Message.Create(IntPtr.Zero, User32.WM_SIZING, (IntPtr)User32.WMSZ_RIGHT, sizing) });
				RECT rect = (RECT)Marshal.PtrToStructure(sizing, typeof(RECT));
				Marshal.FreeHGlobal(sizing);
				// The right edge dragged to 150 is pushed out to left + MinSizeEX.Width = 100 +
				// 200 = 300, and the left edge stays put.
				Assert.Equal(new[] { 100, 300 }, new[] { rect.left, rect.right });
			}
		}

		[Fact]
		public void PasswordEditorMakesAValueWhereThereWasNone()
		{
			using (new Dialogs(f => { ((RalneTor.PasswordInput.PasswordInput)f).textBox1.Text = "secret"; f.DialogResult = DialogResult.OK; }))
			{
				// With a null value and a confirmed dialog, the editor is expected to create a new
				// PasswordString.
				object made = new RalneTor.PasswordInput.PasswordString.PasswordEditor().EditValue(null, new System.ComponentModel.Design.ServiceContainer(), null);
				Assert.Equal("secret", ((RalneTor.PasswordInput.PasswordString)made).Password);
			}
		}

		[Fact]
		public void TabsAddInsertSelectAndCloseButtonRaisesClosePressed()
		{
			RalneTor.TabbedMDI.TabControl tabs = new RalneTor.TabbedMDI.TabControl();
			tabs.Size = new Size(200, 300);
			RalneTor.TabbedMDI.TabPage second = new RalneTor.TabbedMDI.TabPage("Second", new Form());
			RalneTor.TabbedMDI.TabPage first = new RalneTor.TabbedMDI.TabPage("First", new Form());
			int changed = 0, closed = 0;
			tabs.SelectionChanged += delegate { changed++; };
			tabs.ClosePressed += delegate { closed++; };

			// Adding the first page selects it, and inserting before it leaves the selection
			// alone. Only Add and Select change it, hence two events.
			tabs.TabPages.Add(second);
			tabs.TabPages.Insert(0, first);
			Assert.Same(first, tabs.TabPages[0]);
			Assert.Same(second, tabs.SelectedTab);
			first.Select();
			Assert.Same(first, tabs.SelectedTab);
			Assert.Equal(2, changed);

			// A left press at (195, 8), 5 pixels in from the right edge of the 200-wide control,
			// is expected to hit the close button.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 195, 8, 0) });
			Assert.Equal(1, closed);
			// Removing the selected page moves the selection to the one that is left.
			tabs.TabPages.Remove(first);
			Assert.Same(second, tabs.SelectedTab);
		}

		[Fact]
		public void NotifierClosesByItselfUnlessKeptOpen()
		{
			TaskbarNotifier brief = new TaskbarNotifier();
			TaskbarNotifier kept = new TaskbarNotifier();
			kept._keepOpen = true;
			foreach (TaskbarNotifier n in new[] { brief, kept })
			{
				n.SetBackgroundBitmap(new Bitmap(100, 60), Color.Empty);
				n.Show("Title", "Content", 50, 100, 50);
			}
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// The popup sits in the bottom-right corner of the working area, sized by its 100x60
			// background bitmap.
			Assert.Equal(new Point(area.Right - 100, area.Bottom - 60), brief.Location);

			// Only the notifier without _keepOpen disposes itself; the kept one is closed here.
			Assert.True(Helpers.Pump(() => brief.IsDisposed, 3000));
			Assert.False(kept.IsDisposed);
			Assert.True(kept.Visible);
			kept.Close();
		}
	}
}
