using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Taskulon.Database
{
    /// <summary>
    /// Typed DataSet of a task list (.tk5): TaskList (the task tree), Priority and TaskHistory.
    /// Deleting a task deletes its child tasks and its history rows; deleting a priority leaves
    /// its tasks without one.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class Tasks : DataSet
    {
        private TaskListDataTable tableTaskList;
        private PriorityDataTable tablePriority;
        private TaskHistoryDataTable tableTaskHistory;
        private DataRelation relationTaskListParent;
        private DataRelation relationPriorityTaskList;
        private DataRelation relationTaskListTaskHistory;

        public Tasks()
        {
            this.InitClass();
        }

        [Browsable(false)]
        public TaskListDataTable TaskList
        {
            get { return this.tableTaskList; }
        }

        [Browsable(false)]
        public PriorityDataTable Priority
        {
            get { return this.tablePriority; }
        }

        [Browsable(false)]
        public TaskHistoryDataTable TaskHistory
        {
            get { return this.tableTaskHistory; }
        }

        /// <summary>
        /// Reads a task list that WriteXml wrote. A file whose root is not this set's, such as one
        /// written by OldTasksDB, throws before anything is read, so the caller can try
        /// ReadOldXml.
        /// </summary>
        public new XmlReadMode ReadXml(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                reader.MoveToContent();
                // Only the root element's name and namespace are checked, against DataSetName and
                // Namespace from InitClass. Changing either makes every file written before the
                // change fail here.
                if (reader.LocalName != this.DataSetName || reader.NamespaceURI != this.Namespace)
                {
                    throw new InvalidDataException(string.Format("{0} is not a task list of this version.", fileName));
                }
            }
            // The file is opened a second time for the actual read.
            return base.ReadXml(fileName);
        }

        /// <summary>
        /// Reads a file that OldTasksDB wrote and adds its contents to this set: Tasks become
        /// TaskList rows, Priority rows are copied and TaskHistory rows follow their task. Rows
        /// that break this set's constraints (a duplicate key, a missing parent, priority or
        /// task) are dropped.
        /// </summary>
        public void ReadOldXml(string fileName)
        {
            OldTasksDB old = new OldTasksDB();
            // The old file loads even when its rows break its own constraints. Each row is checked
            // instead as AddConverted adds it to this set.
            old.EnforceConstraints = false;
            old.ReadXml(fileName);

            // Priorities go first, because the PriorityTaskList constraint rejects a task whose
            // Priority is not in the table yet.
            foreach (OldTasksDB.PriorityRow oldRow in old.Priority)
            {
                AddConverted(this.tablePriority, oldRow, "ID", "ID", "Title", "Title", "ForeColor", "ForeColor", "Default", "Default");
            }

            // Parents are added before their children: each pass adds the tasks whose parent is
            // already in, until a pass adds none. What is left has no parent in the file.
            System.Collections.ArrayList pending = new System.Collections.ArrayList(old.Tasks.Rows);
            // Starts non-zero so the first pass runs. Example: a child listed before its parent
            // waits in pass 1 and is added in pass 2, and pass 3 adds nothing and ends the loop.
            int added = -1;
            while (added != 0)
            {
                added = 0;
                // Iterates over a copy, because pending shrinks inside the loop.
                foreach (OldTasksDB.TasksRow oldRow in pending.ToArray())
                {
                    if (!oldRow.IsParentNodeIDNull() && this.tableTaskList.FindByNodeID(oldRow.ParentNodeID) == null)
                    {
                        continue;
                    }
                    // A row counts as handled even when AddConverted rejects it, so it is never
                    // retried. Its children then never find their parent and are dropped.
                    pending.Remove(oldRow);
                    added++;
                    // The old LastUpdateTime fills CreatedOn.
                    TaskListRow row = (TaskListRow)AddConverted(this.tableTaskList, oldRow, "NodeID", "NodeID", "ParentNodeID", "ParentNodeID",
                        "SortOrder", "SortOrder", "CreatedOn", "LastUpdateTime", "Title", "Title", "Description", "Description",
                        "Priority", "Priority", "DueDate", "DueDate", "Checked", "Checked", "Expanded", "Expanded",
                        "Private", "Private", "EstWorkHours", "EstWorkHours");
                    // An old task without a due date gets its creation time, which means none.
                    if (row != null && oldRow.IsDueDateNull())
                    {
                        row.DueDate = row.CreatedOn;
                    }
                }
            }

            // History rows come after all tasks. The old ParentNodeID names the task, and a row
            // whose task was dropped is dropped too.
            foreach (OldTasksDB.TaskHistoryRow oldRow in old.TaskHistory)
            {
                AddConverted(this.tableTaskHistory, oldRow, "NodeID", "ParentNodeID", "Time", "time", "Description", "desc", "Type", "type");
            }
        }

        /// <summary>
        /// Adds a row to table from the old row's columns, named in pairs (new name, old name);
        /// an empty old value keeps the new column's default. Returns null when the row breaks a
        /// constraint or a value does not convert, and then nothing is added.
        /// </summary>
        private static DataRow AddConverted(DataTable table, DataRow oldRow, params string[] names)
        {
            DataRow row = table.NewRow();
            try
            {
                // names must hold an even count. An odd count throws IndexOutOfRangeException,
                // which is not caught.
                for (int i = 0; i < names.Length; i += 2)
                {
                    // A column the old table lacks, or holds null in, keeps the new column's
                    // default. For ParentNodeID and Priority that is no value.
                    if (oldRow.Table.Columns.Contains(names[i + 1]) && !oldRow.IsNull(names[i + 1]))
                    {
                        // The assignment converts to the new column's type. A failed conversion
                        // throws one of the caught exceptions.
                        row[names[i]] = oldRow[names[i + 1]];
                    }
                }
                // Constraints are checked here: a duplicate key raises ConstraintException and a
                // missing parent raises InvalidConstraintException, both DataExceptions. The
                // detached row is then discarded.
                table.Rows.Add(row);
                return row;
            }
            catch (Exception e) when (e is DataException || e is InvalidCastException || e is FormatException || e is ArgumentException)
            {
                return null;
            }
        }

        private void InitClass()
        {
            this.DataSetName = "Tasks";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/Tasks.xsd";
            // A fixed locale keeps sorting and comparisons the same on every machine.
            this.Locale = new System.Globalization.CultureInfo("en-US");
            // String keys compare without case, so two NodeIDs differing only in case collide.
            this.CaseSensitive = false;
            this.EnforceConstraints = true;
            this.tableTaskList = new TaskListDataTable();
            // Tables must be in the set before the relations below can join them.
            this.Tables.Add(this.tableTaskList);
            this.tablePriority = new PriorityDataTable();
            this.Tables.Add(this.tablePriority);
            this.tableTaskHistory = new TaskHistoryDataTable();
            this.Tables.Add(this.tableTaskHistory);

            // A task's parent is another task; deleting a task deletes its children, and so on
            // down the tree.
            this.relationTaskListParent = new DataRelation("TaskListParent",
                this.tableTaskList.NodeIDColumn, this.tableTaskList.ParentNodeIDColumn, true);
            // With constraints created, ParentNodeID must name an existing NodeID or be null for a
            // root task.
            this.Relations.Add(this.relationTaskListParent);
            this.relationTaskListParent.ChildKeyConstraint.DeleteRule = Rule.Cascade;
            // Changing a NodeID rewrites its children's ParentNodeID.
            this.relationTaskListParent.ChildKeyConstraint.UpdateRule = Rule.Cascade;

            this.relationPriorityTaskList = new DataRelation("PriorityTaskList",
                this.tablePriority.IDColumn, this.tableTaskList.PriorityColumn, true);
            this.Relations.Add(this.relationPriorityTaskList);
            // A task whose priority is deleted keeps no Priority value rather than being deleted.
            this.relationPriorityTaskList.ChildKeyConstraint.DeleteRule = Rule.SetNull;
            this.relationPriorityTaskList.ChildKeyConstraint.UpdateRule = Rule.Cascade;

            this.relationTaskListTaskHistory = new DataRelation("TaskListTaskHistory",
                this.tableTaskList.NodeIDColumn, this.tableTaskHistory.NodeIDColumn, true);
            this.Relations.Add(this.relationTaskListTaskHistory);
            // Deleting a task deletes its history, and a NodeID change follows into TaskHistory.
            this.relationTaskListTaskHistory.ChildKeyConstraint.DeleteRule = Rule.Cascade;
            this.relationTaskListTaskHistory.ChildKeyConstraint.UpdateRule = Rule.Cascade;
        }

        public delegate void TaskListRowChangeEventHandler(object sender, TaskListRowChangeEvent e);

        /// <summary>
        /// The task tree. NodeID is the primary key; ParentNodeID names the parent task, null at
        /// the root.
        /// </summary>
        [DebuggerStepThrough]
        public class TaskListDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnNodeID;
            private DataColumn columnParentNodeID;
            private DataColumn columnSortOrder;
            private DataColumn columnCreatedOn;
            private DataColumn columnTitle;
            private DataColumn columnDescription;
            private DataColumn columnPriority;
            private DataColumn columnDueDate;
            private DataColumn columnChecked;
            private DataColumn columnExpanded;
            private DataColumn columnPrivate;
            private DataColumn columnCurrentWorkStatus;
            private DataColumn columnEstWorkHours;
            private DataColumn columnDownloaded;

            internal TaskListDataTable() : base("TaskList")
            {
                this.InitClass();
            }

            public DataColumn NodeIDColumn { get { return this.columnNodeID; } }
            public DataColumn ParentNodeIDColumn { get { return this.columnParentNodeID; } }
            public DataColumn PriorityColumn { get { return this.columnPriority; } }
            public DataColumn CheckedColumn { get { return this.columnChecked; } }

            public TaskListRow this[int index]
            {
                get { return (TaskListRow)this.Rows[index]; }
            }

            public event TaskListRowChangeEventHandler TaskListRowChanged;

            public event TaskListRowChangeEventHandler TaskListRowDeleting;

            /// <summary>
            /// Values follow the column order of InitClass; parentTaskListRow is the parent task,
            /// or null for a task at the root.
            /// </summary>
            public TaskListRow AddTaskListRow(string NodeID, TaskListRow parentTaskListRow, int SortOrder, DateTime CreatedOn, string Title, string Description, PriorityRow parentPriorityRow, DateTime DueDate, bool Checked, bool Expanded, bool Private, int CurrentWorkStatus, float EstWorkHours, bool Downloaded)
            {
                TaskListRow row = (TaskListRow)this.NewRow();
                // Index 0 is NodeID in a task row and ID in a priority row, so the parent and
                // priority keys are taken from there.
                row.ItemArray = new object[] {
                        NodeID,
                        parentTaskListRow == null ? null : parentTaskListRow[0],
                        SortOrder,
                        CreatedOn,
                        Title,
                        Description,
                        parentPriorityRow == null ? null : parentPriorityRow[0],
                        DueDate,
                        Checked,
                        Expanded,
                        Private,
                        CurrentWorkStatus,
                        EstWorkHours,
                        Downloaded};
                // Throws if NodeID is already present, or if the parent task or the priority is
                // not in the set.
                this.Rows.Add(row);
                return row;
            }

            public TaskListRow AddTaskListRow(string NodeID, int SortOrder, DateTime CreatedOn, string Title, string Description, PriorityRow parentPriorityRow, DateTime DueDate, bool Checked, bool Expanded, bool Private, int CurrentWorkStatus, float EstWorkHours, bool Downloaded)
            {
                return this.AddTaskListRow(NodeID, null, SortOrder, CreatedOn, Title, Description, parentPriorityRow, DueDate, Checked, Expanded, Private, CurrentWorkStatus, EstWorkHours, Downloaded);
            }

            public TaskListRow FindByNodeID(string NodeID)
            {
                // Looks up the primary key without case. Returns null when no task has this
                // NodeID.
                return (TaskListRow)this.Rows.Find(NodeID);
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new TaskListDataTable();
            }

            /// <summary>
            /// The order of columns here sets the positions AddTaskListRow assigns by. Every
            /// column but ParentNodeID and Priority has a default, so a row read from a file that
            /// lacks a value still reads.
            /// </summary>
            private void InitClass()
            {
                this.columnNodeID = this.Columns.Add("NodeID", typeof(string));
                this.columnParentNodeID = this.Columns.Add("ParentNodeID", typeof(string));
                this.columnSortOrder = this.Columns.Add("SortOrder", typeof(int));
                this.columnCreatedOn = this.Columns.Add("CreatedOn", typeof(DateTime));
                this.columnTitle = this.Columns.Add("Title", typeof(string));
                this.columnDescription = this.Columns.Add("Description", typeof(string));
                this.columnPriority = this.Columns.Add("Priority", typeof(int));
                this.columnDueDate = this.Columns.Add("DueDate", typeof(DateTime));
                this.columnChecked = this.Columns.Add("Checked", typeof(bool));
                this.columnExpanded = this.Columns.Add("Expanded", typeof(bool));
                this.columnPrivate = this.Columns.Add("Private", typeof(bool));
                this.columnCurrentWorkStatus = this.Columns.Add("CurrentWorkStatus", typeof(int));
                this.columnEstWorkHours = this.Columns.Add("EstWorkHours", typeof(float));
                this.columnDownloaded = this.Columns.Add("Downloaded", typeof(bool));
                // The primary key makes NodeID unique and non-null.
                this.PrimaryKey = new DataColumn[] { this.columnNodeID };
                this.columnSortOrder.DefaultValue = 0;
                this.columnCreatedOn.DefaultValue = DateTime.MinValue;
                this.columnTitle.DefaultValue = "";
                this.columnDescription.DefaultValue = "";
                this.columnDueDate.DefaultValue = DateTime.MinValue;
                this.columnChecked.DefaultValue = false;
                this.columnExpanded.DefaultValue = false;
                this.columnPrivate.DefaultValue = false;
                // New tasks start with no work running.
                this.columnCurrentWorkStatus.DefaultValue = (int)Types.WorkStatus.STOPPED;
                this.columnEstWorkHours.DefaultValue = 0f;
                this.columnDownloaded.DefaultValue = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TaskListRow(builder);
            }

            /// <summary>
            /// Lets Select and GetChildRows build TaskListRow arrays.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TaskListRow);
            }

            /// <summary>
            /// Raised for every row action, such as add, change or commit; e.Action tells which.
            /// </summary>
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (this.TaskListRowChanged != null)
                {
                    this.TaskListRowChanged(this, new TaskListRowChangeEvent((TaskListRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Raised before the row is deleted, while its values can still be read.
            /// </summary>
            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (this.TaskListRowDeleting != null)
                {
                    this.TaskListRowDeleting(this, new TaskListRowChangeEvent((TaskListRow)e.Row, e.Action));
                }
            }
        }

        [DebuggerStepThrough]
        public class TaskListRow : DataRow
        {
            private TaskListDataTable tableTaskList;

            internal TaskListRow(DataRowBuilder rb) : base(rb)
            {
                // Kept so the Is…Null and Set…Null methods reach the typed column objects.
                this.tableTaskList = (TaskListDataTable)this.Table;
            }

            public string NodeID
            {
                get { return (string)this["NodeID"]; }
                set { this["NodeID"] = value; }
            }

            /// <summary>
            /// Throws StrongTypingException for a root task; check IsParentNodeIDNull first.
            /// </summary>
            public string ParentNodeID
            {
                get
                {
                    try
                    {
                        return (string)this["ParentNodeID"];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this["ParentNodeID"] = value; }
            }

            public int SortOrder
            {
                get { return (int)this["SortOrder"]; }
                set { this["SortOrder"] = value; }
            }

            public DateTime CreatedOn
            {
                get { return (DateTime)this["CreatedOn"]; }
                set { this["CreatedOn"] = value; }
            }

            /// <summary>
            /// Like the other plain getters, this throws InvalidCastException if the value is
            /// DBNull.
            /// </summary>
            public string Title
            {
                get { return (string)this["Title"]; }
                set { this["Title"] = value; }
            }

            public string Description
            {
                get { return (string)this["Description"]; }
                set { this["Description"] = value; }
            }

            /// <summary>
            /// Throws StrongTypingException when the task has no priority. PriorityRow then returns
            /// null.
            /// </summary>
            public int Priority
            {
                get
                {
                    try
                    {
                        return (int)this["Priority"];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this["Priority"] = value; }
            }

            public DateTime DueDate
            {
                get { return (DateTime)this["DueDate"]; }
                set { this["DueDate"] = value; }
            }

            public bool Checked
            {
                get { return (bool)this["Checked"]; }
                set { this["Checked"] = value; }
            }

            public bool Expanded
            {
                get { return (bool)this["Expanded"]; }
                set { this["Expanded"] = value; }
            }

            public bool Private
            {
                get { return (bool)this["Private"]; }
                set { this["Private"] = value; }
            }

            public int CurrentWorkStatus
            {
                get { return (int)this["CurrentWorkStatus"]; }
                set { this["CurrentWorkStatus"] = value; }
            }

            public float EstWorkHours
            {
                get { return (float)this["EstWorkHours"]; }
                set { this["EstWorkHours"] = value; }
            }

            public bool Downloaded
            {
                get { return (bool)this["Downloaded"]; }
                set { this["Downloaded"] = value; }
            }

            public PriorityRow PriorityRow
            {
                get { return (PriorityRow)this.GetParentRow(this.Table.ParentRelations["PriorityTaskList"]); }
                set { this.SetParentRow(value, this.Table.ParentRelations["PriorityTaskList"]); }
            }

            public TaskListRow TaskListRowParent
            {
                get { return (TaskListRow)this.GetParentRow(this.Table.ParentRelations["TaskListParent"]); }
                // Setting the parent copies its NodeID into ParentNodeID, and setting null makes
                // the task a root.
                set { this.SetParentRow(value, this.Table.ParentRelations["TaskListParent"]); }
            }

            public bool IsParentNodeIDNull()
            {
                return this.IsNull(this.tableTaskList.ParentNodeIDColumn);
            }

            public void SetParentNodeIDNull()
            {
                this[this.tableTaskList.ParentNodeIDColumn] = Convert.DBNull;
            }

            public TaskListRow[] GetTaskListRows()
            {
                // The array cast works because GetRowType returns TaskListRow.
                return (TaskListRow[])this.GetChildRows(this.Table.ChildRelations["TaskListParent"]);
            }

            public TaskHistoryRow[] GetTaskHistoryRows()
            {
                return (TaskHistoryRow[])this.GetChildRows(this.Table.ChildRelations["TaskListTaskHistory"]);
            }
        }

        [DebuggerStepThrough]
        public class TaskListRowChangeEvent : EventArgs
        {
            private TaskListRow eventRow;
            private DataRowAction eventAction;

            public TaskListRowChangeEvent(TaskListRow row, DataRowAction action)
            {
                this.eventRow = row;
                this.eventAction = action;
            }

            public TaskListRow Row
            {
                get { return this.eventRow; }
            }

            public DataRowAction Action
            {
                get { return this.eventAction; }
            }
        }

        /// <summary>
        /// The priorities a task can have: ID (auto-numbered from 1), Title, ForeColor (an HTML
        /// colour) and whether it is the Default for new tasks.
        /// </summary>
        [DebuggerStepThrough]
        public class PriorityDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnID;
            private DataColumn columnTitle;
            private DataColumn columnForeColor;
            private DataColumn columnDefault;

            internal PriorityDataTable() : base("Priority")
            {
                this.columnID = this.Columns.Add("ID", typeof(int));
                this.columnTitle = this.Columns.Add("Title", typeof(string));
                this.columnForeColor = this.Columns.Add("ForeColor", typeof(string));
                this.columnDefault = this.Columns.Add("Default", typeof(bool));
                // New rows get IDs 1, 2, 3 and on. AddPriorityRow and ReadOldXml assign IDs
                // explicitly, so tasks keep pointing at the same priority.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = 1;
                this.PrimaryKey = new DataColumn[] { this.columnID };
                this.columnTitle.DefaultValue = "";
                this.columnForeColor.DefaultValue = "Black";
                this.columnDefault.DefaultValue = false;
            }

            public DataColumn IDColumn { get { return this.columnID; } }
            public DataColumn TitleColumn { get { return this.columnTitle; } }
            public DataColumn ForeColorColumn { get { return this.columnForeColor; } }
            public DataColumn DefaultColumn { get { return this.columnDefault; } }

            public PriorityRow this[int index]
            {
                get { return (PriorityRow)this.Rows[index]; }
            }

            public PriorityRow AddPriorityRow(int ID, string Title, string ForeColor, bool Default)
            {
                PriorityRow row = (PriorityRow)this.NewRow();
                // The values follow the column order: ID, Title, ForeColor, Default.
                row.ItemArray = new object[] { ID, Title, ForeColor, Default };
                this.Rows.Add(row);
                return row;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new PriorityDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PriorityRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(PriorityRow);
            }
        }

        [DebuggerStepThrough]
        public class PriorityRow : DataRow
        {
            internal PriorityRow(DataRowBuilder rb) : base(rb)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }

            public string Title
            {
                get { return (string)this["Title"]; }
                set { this["Title"] = value; }
            }

            public string ForeColor
            {
                get { return (string)this["ForeColor"]; }
                set { this["ForeColor"] = value; }
            }

            public bool Default
            {
                get { return (bool)this["Default"]; }
                set { this["Default"] = value; }
            }
        }

        /// <summary>
        /// The work history of the tasks: the task's NodeID, the Time, a Description and the
        /// Type, a Types.WorkStatus value.
        /// </summary>
        [DebuggerStepThrough]
        public class TaskHistoryDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnNodeID;
            private DataColumn columnTime;
            private DataColumn columnDescription;
            private DataColumn columnType;

            internal TaskHistoryDataTable() : base("TaskHistory")
            {
                this.columnNodeID = this.Columns.Add("NodeID", typeof(string));
                // Time has no default, so reading Time on a row without one throws
                // InvalidCastException.
                this.columnTime = this.Columns.Add("Time", typeof(DateTime));
                this.columnDescription = this.Columns.Add("Description", typeof(string));
                this.columnType = this.Columns.Add("Type", typeof(int));
                // Every history row must name a task. There is no primary key, so identical rows
                // are allowed.
                this.columnNodeID.AllowDBNull = false;
                this.columnDescription.DefaultValue = "";
                // An entry without a Type counts as a note.
                this.columnType.DefaultValue = (int)Types.WorkStatus.NOTE;
            }

            public DataColumn NodeIDColumn { get { return this.columnNodeID; } }

            public TaskHistoryRow this[int index]
            {
                get { return (TaskHistoryRow)this.Rows[index]; }
            }

            public TaskHistoryRow AddTaskHistoryRow(string NodeID, DateTime Time, string Description, int Type)
            {
                TaskHistoryRow row = (TaskHistoryRow)this.NewRow();
                // The values follow the column order: NodeID, Time, Description, Type. Throws if
                // NodeID names no task.
                row.ItemArray = new object[] { NodeID, Time, Description, Type };
                this.Rows.Add(row);
                return row;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new TaskHistoryDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TaskHistoryRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TaskHistoryRow);
            }
        }

        [DebuggerStepThrough]
        public class TaskHistoryRow : DataRow
        {
            internal TaskHistoryRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string NodeID
            {
                get { return (string)this["NodeID"]; }
                set { this["NodeID"] = value; }
            }

            public DateTime Time
            {
                get { return (DateTime)this["Time"]; }
                set { this["Time"] = value; }
            }

            public string Description
            {
                get { return (string)this["Description"]; }
                set { this["Description"] = value; }
            }

            public int Type
            {
                get { return (int)this["Type"]; }
                set { this["Type"] = value; }
            }
        }
    }
}
