using System;
using System.Data;
using System.IO;
using System.Linq;
using Taskulon.Database;
using Xunit;

namespace Taskulon.Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// Two-level list: a parent with one child, both on the High priority, and one history row
		/// for the child.
		/// </summary>
		static Tasks NewList(out Tasks.TaskListRow parent, out Tasks.TaskListRow child)
		{
			Tasks db = new Tasks();
			Tasks.PriorityRow high = db.Priority.AddPriorityRow(1, "High", "#8B0000", false);
			db.Priority.AddPriorityRow(2, "Normal", "Black", true);
			DateTime now = new DateTime(2026, 12, 1, 10, 30, 0);
			parent = db.TaskList.AddTaskListRow("p", 0, now, "Parent", "top", high, now.AddDays(2), false, true, false, 2, 1.5f, false);
			// This overload takes the parent row; the one above makes a top-level task.
			child = db.TaskList.AddTaskListRow("c", parent, 0, now, "Child", "below", high, now, true, false, true, 0, 0f, true);
			db.TaskHistory.AddTaskHistoryRow("c", now.AddHours(1), "began", (int)Types.WorkStatus.WORKING);
			return db;
		}

		[Fact]
		public void WrittenListReadsBackEqual()
		{
			Tasks.TaskListRow parent, child;
			Tasks db = NewList(out parent, out child);
			string file = Path.Combine(Helpers.TempDir(), "list.tk5");
			db.WriteXml(file);

			Tasks read = new Tasks();
			read.ReadXml(file);
			// Rows are compared by table and index, so both order and values must survive the
			// round trip.
			foreach (DataTable table in db.Tables)
			{
				DataTable other = read.Tables[table.TableName];
				Assert.Equal(table.Rows.Count, other.Rows.Count);
				for (int i = 0; i < table.Rows.Count; i++)
					Assert.Equal(table.Rows[i].ItemArray, other.Rows[i].ItemArray);
			}
			// Parent and priority relations are rebuilt from the file alone.
			Assert.Equal("Parent", read.TaskList.FindByNodeID("c").TaskListRowParent.Title);
			Assert.Equal("High", read.TaskList.FindByNodeID("c").PriorityRow.Title);
		}

		[Fact]
		public void OldFileIsRefusedByReadXmlAndConvertedByReadOldXml()
		{
			OldTasksDB old = new OldTasksDB();
			OldTasksDB.PriorityRow prio = old.Priority.AddPriorityRow("Red", "Urgent", true);
			DateTime when = new DateTime(2020, 5, 1, 8, 0, 0);
			old.Tasks.AddTasksRow("a", null, "Old parent", 0, 0, "", 0, false, "", "", 1, when, 1, "desc a", when.AddDays(1), prio, true, false, "", 2f);
			old.Tasks.AddTasksRow("b", "a", "Old child", 0, 0, "", 0, true, "", "", 1, when, 0, "desc b", when, prio, false, true, "", 0f);
			// A task whose parent is not in the file conflicts with the new tree and is dropped.
			old.Tasks.AddTasksRow("x", "gone", "Orphan", 0, 0, "", 0, false, "", "", 1, when, 0, "", when, prio, false, false, "", 0f);
			// The old format stores the history type as a string; "1" is expected to become
			// PAUSED.
			old.TaskHistory.AddTaskHistoryRow("b", when, "worked", "1");
			string file = Path.Combine(Helpers.TempDir(), "old.tk5");
			old.WriteXml(file);

			Tasks db = new Tasks();
			// ReadXml rejects the old format. Clear drops anything it loaded before failing, so
			// ReadOldXml starts empty.
			Assert.ThrowsAny<Exception>(() => db.ReadXml(file));
			db.Clear();
			db.ReadOldXml(file);

			// Only "a" and "b" remain; the orphan "x" was dropped.
			Assert.Equal(new[] { "a", "b" }, db.TaskList.Select("", "NodeID").Cast<Tasks.TaskListRow>().Select(r => r.NodeID));
			Tasks.TaskListRow b = db.TaskList.FindByNodeID("b");
			Assert.Equal("a", b.TaskListRowParent.NodeID);
			Assert.Equal("Old child", b.Title);
			Assert.True(b.Checked);
			Assert.Equal("Urgent", b.PriorityRow.Title);
			Tasks.TaskHistoryRow history = b.GetTaskHistoryRows().Single();
			Assert.Equal("worked", history.Description);
			Assert.Equal((int)Types.WorkStatus.PAUSED, history.Type);
		}

		[Fact]
		public void DeletingATaskRemovesItsChildrenAndHistory()
		{
			Tasks.TaskListRow parent, child;
			Tasks db = NewList(out parent, out child);
			Tasks.TaskListRow grandchild = db.TaskList.AddTaskListRow("g", child, 0, DateTime.Now, "Grandchild", "", null, DateTime.Now, false, false, false, 2, 0f, false);
			db.TaskHistory.AddTaskHistoryRow("g", DateTime.Now, "", 3);

			// Delete cascades from parent to child to grandchild and to their history rows.
			// Select() returns current rows only, so the deleted ones do not count.
			parent.Delete();

			Assert.Empty(db.TaskList.Select());
			Assert.Empty(db.TaskHistory.Select());
		}

		[Fact]
		public void MovingATaskUnderAParentShowsInBothDirections()
		{
			Tasks.TaskListRow parent, child;
			Tasks db = NewList(out parent, out child);
			// Top-level task, made without a parent row.
			Tasks.TaskListRow other = db.TaskList.AddTaskListRow("o", 1, DateTime.Now, "Other", "", null, DateTime.Now, false, false, false, 2, 0f, false);

			// SetParentRow updates both sides: the child's parent and the old and new parents'
			// child lists.
			child.SetParentRow(other);

			Assert.Same(other, child.TaskListRowParent);
			Assert.Equal(new[] { child }, other.GetTaskListRows());
			Assert.Empty(parent.GetTaskListRows());
			child.SetParentNodeIDNull();
			Assert.Null(child.TaskListRowParent);
		}
	}
}
