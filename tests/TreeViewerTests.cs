using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Taskulon.Database;
using Taskulon5000;
using Xunit;

namespace Taskulon.Tests
{
	/// <summary>
	/// The TaskList tab as Main loads the TreeViewer plugin from Plugins/.
	/// </summary>
	public class TreeViewerTests
	{
		Main main;
		Form form;
		TreeView tree;

		Tasks.TaskListRow Row(string id) { return main.TasksDB.TaskList.FindByNodeID(id); }
		string[] Titles(TreeNodeCollection nodes) { return nodes.Cast<TreeNode>().Select(n => ((Tasks.TaskListRow)n.Tag).Title).ToArray(); }
		/// <summary>
		/// Searches all levels by node name; Single fails unless the NodeID occurs exactly once.
		/// </summary>
		TreeNode Node(string id) { return tree.Nodes.Find(id, true).Single(); }

		void Menu(string id, string item)
		{
			tree.SelectedNode = id == null ? null : Node(id);
			Helpers.Field<MenuItem>(form, item).PerformClick();
			// Give the tree time to follow the row changes the menu action makes.
			Helpers.Pump(() => false, 100);
		}

		void Start()
		{
			Tasks db = new Tasks();
			db.Priority.AddPriorityRow(1, "High", "Red", false);
			db.Priority.AddPriorityRow(2, "Normal", "Black", true);
			db.Priority.AddPriorityRow(3, "Low", "Green", false);
			DateTime now = DateTime.Now;
			// Bravo is added first but has SortOrder 1, so the tree must still list Alpha before
			// it.
			Tasks.TaskListRow b = db.TaskList.AddTaskListRow("b", 1, now, "Bravo", "", db.Priority[2], now, false, true, false, 2, 0f, false);
			db.TaskList.AddTaskListRow("a", 0, now, "Alpha", "", db.Priority[1], now, false, false, false, 2, 0f, false);
			db.TaskList.AddTaskListRow("c", b, 0, now, "Charlie", "", db.Priority[0], now, false, false, false, 2, 0f, false);
			string file = System.IO.Path.Combine(Helpers.TempDir(), "list.tk5");
			db.WriteXml(file);
			// The TaskList tab must be the first tab and the selected one, because form and tree
			// are taken from it.
			main = MainTests.Start(file);
			RalneTor.TabbedMDI.TabControl tabs = Helpers.Field<RalneTor.TabbedMDI.TabControl>(main, "tabbedMDI");
			Assert.Equal("TaskList", tabs.SelectedTab.Text);
			Assert.Same(tabs.TabPages[0], tabs.SelectedTab);
			form = tabs.SelectedTab.Control;
			tree = Helpers.Field<TreeView>(form, "treeViewEX1");
		}

		[Fact]
		public void MenuActionsChangeTheRowsAndTheTree()
		{
			Start();
			Assert.Equal(new[] { "Alpha", "Bravo" }, Titles(tree.Nodes));
			Assert.Equal(new[] { "Charlie" }, Titles(Node("b").Nodes));

			// With no node selected, New adds a root task at the end with its due date equal to
			// its creation time.
			Menu(null, "contextMenu_New");
			Assert.Equal(4, main.TasksDB.TaskList.Select().Length);
			Assert.Equal("New Task", Titles(tree.Nodes).Last());
			Tasks.TaskListRow added = (Tasks.TaskListRow)tree.Nodes[tree.Nodes.Count - 1].Tag;
			Assert.Equal(added.CreatedOn, added.DueDate);
			// Adding a child expands the parent both in the tree and in the row's Expanded field.
			Menu("a", "contextMenu_Child");
			Assert.Equal("a", main.TasksDB.TaskList.Select("Title='New Task' AND ParentNodeID='a'").Cast<Tasks.TaskListRow>().Single().ParentNodeID);
			Assert.Equal(new[] { "New Task" }, Titles(Node("a").Nodes));
			Assert.True(Node("a").IsExpanded);
			Assert.True(Row("a").Expanded);

			Menu("c", "contextMenu_Complete");
			Assert.True(Row("c").Checked);
			Menu("c", "contextMenu_Complete");
			Assert.False(Row("c").Checked);
			Menu("b", "contextMenu_Private");
			Assert.True(Row("b").Private);

			Menu("b", "contextMenu_MoveUP");
			Assert.Equal(new[] { "Bravo", "Alpha" }, Titles(tree.Nodes).Take(2));
			Assert.True(Node("b").IsExpanded);
			Assert.True(Row("b").Expanded);
			Menu("b", "contextMenu_MoveDOWN");
			Assert.Equal(new[] { "Alpha", "Bravo" }, Titles(tree.Nodes).Take(2));
			Menu("c", "contextMenu_MoveROOT");
			Assert.True(Row("c").IsParentNodeIDNull());
			Assert.Contains("Charlie", Titles(tree.Nodes));

			Menu(null, "contextMenu_SortAlpha");
			Assert.Equal(new[] { "Alpha", "Bravo", "Charlie", "New Task" }, Titles(tree.Nodes));
			Menu(null, "contextMenu_SortPriority");
			// The order is High, then Normal, then Low, with Alpha still ahead of New Task as
			// after the alphabetical sort.
			Assert.Equal(new[] { "Charlie", "Alpha", "New Task", "Bravo" }, Titles(tree.Nodes));

			Menu("a", "contextMenu_DELETE");
			Assert.Null(Row("a"));
			Assert.Equal(3, main.TasksDB.TaskList.Select().Length);
			Assert.Equal(new[] { "Charlie", "New Task", "Bravo" }, Titles(tree.Nodes));
			// The tasks after the deleted one take their new indexes as SortOrder: a change keeps the order.
			Menu(tree.Nodes[1].Name, "contextMenu_Complete");
			Assert.Equal(new[] { "Charlie", "New Task", "Bravo" }, Titles(tree.Nodes));
			// Save commits the deleted row too; the tree still draws the next new task.
			Helpers.Click(main, "menu_File_Save");
			Menu(null, "contextMenu_New");
			Assert.True(tree.Nodes[3].IsVisible);

			// A row deleted outside the tree, saved or new, takes its node along.
			Row("b").Delete();
			((Tasks.TaskListRow)tree.Nodes[3].Tag).Delete();
			// Let the tree react to the deletions made directly on the rows.
			Helpers.Pump(() => false, 100);
			Assert.Equal(new[] { "Charlie", "New Task" }, Titles(tree.Nodes));
			MainTests.Exit(main);
		}

		[Fact]
		public void DropReparentsButNotOntoItsOwnChildAndExpandedStateIsKept()
		{
			Start();
			MethodInfo drop = form.GetType().GetMethod("treeViewEX1_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
			Action<string, string> dragOnto = (dragged, target) =>
			{
				tree.SelectedNode = Node(target);
				// The drop point is 0,0, so the target is given as the selected node.
				drop.Invoke(form, new object[] { tree, new DragEventArgs(new DataObject(Node(dragged)), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
				Helpers.Pump(() => false, 100);
			};

			// Dropping Bravo onto its own child is refused, so Bravo stays at the top level.
			dragOnto("b", "c");
			Assert.True(Row("b").IsParentNodeIDNull());
			// Alpha leaves Bravo alone at the top and joins Charlie: each takes its index as SortOrder.
			dragOnto("a", "b");
			Assert.Equal(new[] { "Alpha", "Charlie" }, Titles(Node("b").Nodes));
			Assert.Equal(new[] { 0, 0, 1 }, new[] { Row("b").SortOrder, Row("a").SortOrder, Row("c").SortOrder });
			// Charlie's SortOrder is past the end of Alpha's empty child list.
			dragOnto("c", "a");
			Assert.Equal("a", Row("c").ParentNodeID);
			Assert.Equal(new[] { "Charlie" }, Titles(Node("a").Nodes));

			// A left click inside Charlie's bounds opens a WhiteForm bound to Charlie's row.
			System.Drawing.Rectangle bounds = Node("c").Bounds;
			form.GetType().GetMethod("treeViewEX1_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(form, new object[] { tree, new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + 2, 0) });
			Assert.Contains(Application.OpenForms.OfType<WhiteForm>(), w => w.DBRow == Row("c"));

			// Collapsing or expanding a node writes the new state back to the row at once.
			Node("b").Collapse();
			Assert.False(Row("b").Expanded);
			Node("b").Expand();
			Assert.True(Row("b").Expanded);
			MainTests.Exit(main);
		}
	}
}
