/*
 * Holds an in-memory task store of three related tables: tasks, priorities and task history, each
 * with typed rows, column accessors and row-change events. The parameterless constructor builds
 * the whole schema in InitClass: tables first, then the two cascading foreign keys, then the
 * PriorityTasks relation. The serialization constructor and ReadXmlSerializable instead rebuild
 * the tables from a schema or XML. They first read into a plain DataSet, wrap each known table in
 * its typed class, then merge so the columns and rows arrive. Every table, column and relation is
 * also cached in a field, so InitVars must re-bind those fields by name whenever tables are
 * replaced or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Diagnostics;
namespace Taskulon.Database
{
    /// <summary>
    /// Serializable together with the protected (info, context) constructor lets the set travel
    /// through runtime serialization as a schema string plus row data. DebuggerStepThrough makes
    /// the debugger step over these members.
    /// </summary>
    [Serializable]
    [ToolboxItem(true)]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class OldTasksDB : DataSet
    {
        /// <summary>
        /// The cached tables are set by InitClass or by InitVars. InitVars leaves a field null when
        /// no table of that name exists, so the public properties can return null after
        /// deserialization or after a table is removed.
        /// </summary>
        private TasksDataTable tableTasks;
        private PriorityDataTable tablePriority;
        private TaskHistoryDataTable tableTaskHistory;
        /// <summary>
        /// InitClass creates this relation. InitVars refreshes it by name and sets it to null when
        /// the Relations collection has no "PriorityTasks" entry.
        /// </summary>
        private DataRelation relationPriorityTasks;

        /// <summary>
        /// The schema is built before the handlers are attached, so the handler only sees later
        /// changes to Tables and Relations.
        /// </summary>
        public OldTasksDB()
        {
            this.InitClass();
            // One handler serves both collections because a removal from either one can leave a
            // cached field pointing at a dropped object.
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        /// <summary>
        /// Deserialization path. The XmlSchema entry decides whether the schema is read from the
        /// stream or built from scratch, and GetSerializationData then loads the rows in both
        /// cases.
        /// </summary>
        protected OldTasksDB(SerializationInfo info, StreamingContext context)
        {
            // GetValue throws if the entry is absent altogether. A stored null value takes the
            // else branch and falls back to the built-in schema.
            string strSchema = (string)info.GetValue("XmlSchema", typeof(string));
            if (strSchema != null)
            {
                DataSet ds = new DataSet();
                XmlTextReader schemaReader = new XmlTextReader(new StringReader(strSchema));
                // With no resolver, the schema reader does not fetch external documents that the
                // schema text refers to.
                schemaReader.XmlResolver = null;
                ds.ReadXmlSchema(schemaReader);
                // Each typed table is added only when the incoming schema defines a table of that
                // exact name. A missing table leaves its cached field null after InitVars.
                if (ds.Tables["Tasks"] != null)
                {
                    // The copy constructor brings over table-level settings only and no columns.
                    // The columns and constraints reach the typed table through the Merge below,
                    // which matches tables by name.
                    this.Tables.Add(new TasksDataTable(ds.Tables["Tasks"]));
                }
                if (ds.Tables["Priority"] != null)
                {
                    this.Tables.Add(new PriorityDataTable(ds.Tables["Priority"]));
                }
                if (ds.Tables["TaskHistory"] != null)
                {
                    this.Tables.Add(new TaskHistoryDataTable(ds.Tables["TaskHistory"]));
                }
                // The set-level settings are copied before merging, so tables that do not override
                // them inherit the incoming locale and case rule.
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                // MissingSchemaAction.Add lets the merge create in the typed tables every column,
                // constraint and relation that they still lack.
                this.Merge(ds, false, MissingSchemaAction.Add);
                // After the merge the column and relation objects exist, so the cached fields can
                // now be bound to them.
                this.InitVars();
            }
            else
            {
                // With no stored schema, the same schema as the parameterless constructor is used.
                this.InitClass();
            }
            // This runs after the tables exist so the serialized rows have somewhere to go.
            this.GetSerializationData(info, context);
            // The handlers are attached last, so the table additions made above never trigger
            // SchemaChanged.
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        /// <summary>
        /// Returns the cached field, not a fresh lookup in Tables, so its value is only as current
        /// as the last InitClass or InitVars call.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TasksDataTable Tasks
        {
            get { return this.tableTasks; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PriorityDataTable Priority
        {
            get { return this.tablePriority; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TaskHistoryDataTable TaskHistory
        {
            get { return this.tableTaskHistory; }
        }

        /// <summary>
        /// base.Clone copies the schema into a new instance, and InitVars then binds the clone's
        /// cached fields to the clone's own tables and relation.
        /// </summary>
        public override DataSet Clone()
        {
            OldTasksDB cln = (OldTasksDB)base.Clone();
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Returning false keeps design-time serializers from persisting the Tables collection,
        /// since the constructors rebuild it.
        /// </summary>
        protected override bool ShouldSerializeTables()
        {
            return false;
        }

        /// <summary>
        /// Same as for Tables: the relation is recreated by InitClass or by merging, so it is not
        /// persisted separately.
        /// </summary>
        protected override bool ShouldSerializeRelations()
        {
            return false;
        }

        /// <summary>
        /// XML read path. It discards the current schema and data, reads the XML into a scratch
        /// DataSet, then rebuilds the typed tables the same way as the deserialization constructor.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            // Reset clears all tables and relations first, so the adds below do not collide with
            // tables that already have these names.
            this.Reset();
            DataSet ds = new DataSet();
            // ReadXml takes whatever schema the XML carries or implies. A table missing from the
            // XML is simply not recreated.
            ds.ReadXml(reader);
            if (ds.Tables["Tasks"] != null)
            {
                this.Tables.Add(new TasksDataTable(ds.Tables["Tasks"]));
            }
            if (ds.Tables["Priority"] != null)
            {
                this.Tables.Add(new PriorityDataTable(ds.Tables["Priority"]));
            }
            if (ds.Tables["TaskHistory"] != null)
            {
                this.Tables.Add(new TaskHistoryDataTable(ds.Tables["TaskHistory"]));
            }
            this.DataSetName = ds.DataSetName;
            this.Prefix = ds.Prefix;
            this.Namespace = ds.Namespace;
            this.Locale = ds.Locale;
            this.CaseSensitive = ds.CaseSensitive;
            this.EnforceConstraints = ds.EnforceConstraints;
            // The merge supplies columns, constraints and rows. A relation named PriorityTasks
            // survives only if the incoming XML defines it, since Reset removed the original.
            this.Merge(ds, false, MissingSchemaAction.Add);
            this.InitVars();
        }

        /// <summary>
        /// Produces the schema as an XmlSchema object by writing it to memory and parsing it back.
        /// </summary>
        protected override XmlSchema GetSchemaSerializable()
        {
            MemoryStream stream = new MemoryStream();
            this.WriteXmlSchema(new XmlTextWriter(stream, null));
            // The stream must be rewound, otherwise the reader would start at the end of the
            // written schema and find nothing.
            stream.Position = 0;
            return XmlSchema.Read(new XmlTextReader(stream), null);
        }

        /// <summary>
        /// Re-binds every cached field by name and then lets each typed table re-bind its column
        /// fields. It is needed after Clone, Merge, XML reading and any table or relation removal.
        /// </summary>
        internal void InitVars()
        {
            // The cast throws if a table named Tasks exists but is not a TasksDataTable. A missing
            // table yields null, and the null check skips the column binding.
            this.tableTasks = (TasksDataTable)this.Tables["Tasks"];
            if (this.tableTasks != null)
            {
                this.tableTasks.InitVars();
            }
            this.tablePriority = (PriorityDataTable)this.Tables["Priority"];
            if (this.tablePriority != null)
            {
                this.tablePriority.InitVars();
            }
            this.tableTaskHistory = (TaskHistoryDataTable)this.Tables["TaskHistory"];
            if (this.tableTaskHistory != null)
            {
                this.tableTaskHistory.InitVars();
            }
            // The relation indexer by name returns null when no such relation exists.
            this.relationPriorityTasks = this.Relations["PriorityTasks"];
        }

        /// <summary>
        /// Builds the default schema. The order matters: both tables of each foreign key must
        /// already belong to this set before the constraint is added, and the relation comes last
        /// over the same columns.
        /// </summary>
        private void InitClass()
        {
            // DataSetName becomes the root element name when the set is written as XML.
            this.DataSetName = "TasksDB";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/Tasks.xsd";
            // A fixed culture makes string comparison, sorting and filter expressions behave the
            // same regardless of the machine's culture.
            this.Locale = new System.Globalization.CultureInfo("en-US");
            // Tables inherit this setting, so unique checks and Find on NodeID ignore case. For
            // example, "Abc" and "abc" count as the same key.
            this.CaseSensitive = false;
            // With constraints enforced, adding or changing a row that breaks the primary key or a
            // foreign key throws at once instead of being deferred.
            this.EnforceConstraints = true;
            this.tableTasks = new TasksDataTable();
            this.Tables.Add(this.tableTasks);
            this.tablePriority = new PriorityDataTable();
            this.Tables.Add(this.tablePriority);
            this.tableTaskHistory = new TaskHistoryDataTable();
            this.Tables.Add(this.tableTaskHistory);
            // The same variable is reused for both foreign keys, and each is configured after
            // being added to its child table.
            ForeignKeyConstraint fkc;
            // Parent is Priority.ID and child is Tasks.Priority, so each non-null Priority value
            // in a task must match an existing priority ID.
            fkc = new ForeignKeyConstraint("PriorityTasks",
                new DataColumn[] { this.tablePriority.IDColumn },
                new DataColumn[] { this.tableTasks.PriorityColumn });
            this.tableTasks.Constraints.Add(fkc);
            // Cascading means that deleting priority ID 3 deletes every task whose Priority is 3.
            // Changing that ID to 5 rewrites those tasks to 5, and AcceptChanges or RejectChanges
            // on the priority row is applied to those tasks as well.
            fkc.AcceptRejectRule = AcceptRejectRule.Cascade;
            fkc.DeleteRule = Rule.Cascade;
            fkc.UpdateRule = Rule.Cascade;
            // The second foreign key ties history rows to tasks: TaskHistory.ParentNodeID must
            // match an existing Tasks.NodeID. No DataRelation is created for it, so there is no
            // typed way to walk from a task to its history.
            fkc = new ForeignKeyConstraint("TasksHistory",
                new DataColumn[] { this.tableTasks.NodeIDColumn },
                new DataColumn[] { this.tableTaskHistory.ParentNodeIDColumn });
            // The cascade rules below make a NodeID change or delete on a task carry through to
            // its history rows, just as priorities carry through to tasks.
            this.tableTaskHistory.Constraints.Add(fkc);
            fkc.AcceptRejectRule = AcceptRejectRule.Cascade;
            fkc.DeleteRule = Rule.Cascade;
            fkc.UpdateRule = Rule.Cascade;
            // The foreign key is already in place, so createConstraints is false. Relations.Add
            // then adds only the navigation link that GetParentRow and GetChildRows use.
            this.relationPriorityTasks = new DataRelation("PriorityTasks",
                new DataColumn[] { this.tablePriority.IDColumn },
                new DataColumn[] { this.tableTasks.PriorityColumn }, false);
            this.Relations.Add(this.relationPriorityTasks);
        }

        /// <summary>
        /// These private ShouldSerialize methods follow the naming pattern that TypeDescriptor
        /// looks for, and they stop the table properties from being persisted at design time.
        /// </summary>
        private bool ShouldSerializeTasks()
        {
            return false;
        }

        private bool ShouldSerializePriority()
        {
            return false;
        }

        private bool ShouldSerializeTaskHistory()
        {
            return false;
        }

        /// <summary>
        /// Only removals refresh the cached fields, so a removed table or relation no longer leaves
        /// a stale reference. Additions are ignored here, and InitVars is called directly wherever
        /// tables are added.
        /// </summary>
        private void SchemaChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Remove)
            {
                this.InitVars();
            }
        }

        /// <summary>
        /// Signatures for the four row events that each typed table raises, carrying the typed row
        /// and the DataRowAction.
        /// </summary>
        public delegate void TasksRowChangeEventHandler(object sender, TasksRowChangeEvent e);

        public delegate void PriorityRowChangeEventHandler(object sender, PriorityRowChangeEvent e);

        public delegate void TaskHistoryRowChangeEventHandler(object sender, TaskHistoryRowChangeEvent e);

        /// <summary>
        /// Typed wrapper for the Tasks table. It defines twenty columns, makes NodeID the primary
        /// key, and returns TasksRow objects from NewRow, the indexer and the events.
        /// </summary>
        [DebuggerStepThrough]
        public class TasksDataTable : DataTable, System.Collections.IEnumerable
        {
            /// <summary>
            /// Each column field is set by InitClass for a new table or by InitVars after cloning
            /// or merging. TasksRow reads columns only through these fields.
            /// </summary>
            private DataColumn columnNodeID;
            private DataColumn columnParentNodeID;
            private DataColumn columnTitle;
            private DataColumn columnImageIndex;
            private DataColumn columnSelectedImageIndex;
            private DataColumn columnObjectID;
            private DataColumn columnObjectTypeID;
            private DataColumn columnChecked;
            private DataColumn columnNamedRange;
            private DataColumn columnNodeValue;
            private DataColumn columnActiveID;
            private DataColumn columnLastUpdateTime;
            private DataColumn columnSortOrder;
            private DataColumn columnDescription;
            private DataColumn columnDueDate;
            private DataColumn columnPriority;
            private DataColumn columnExpanded;
            private DataColumn columnPrivate;
            private DataColumn columnWorking;
            private DataColumn columnEstWorkHours;

            /// <summary>
            /// The table name "Tasks" must match the lookups in OldTasksDB.InitVars and the
            /// deserialization code.
            /// </summary>
            internal TasksDataTable() : base("Tasks")
            {
                this.InitClass();
            }

            /// <summary>
            /// Builds an empty typed shell from a table of a scratch DataSet. The source table must
            /// belong to a DataSet, since its properties are compared with that set's.
            /// </summary>
            internal TasksDataTable(DataTable table) : base(table.TableName)
            {
                // A setting is copied only when the source table overrides its own DataSet's
                // value. Otherwise the new table keeps inheriting from whatever set it joins.
                if (table.CaseSensitive != table.DataSet.CaseSensitive)
                {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // Cultures are compared by name, so en-US against de-DE counts as an override and
                // is copied.
                if (table.Locale.ToString() != table.DataSet.Locale.ToString())
                {
                    this.Locale = table.Locale;
                }
                if (table.Namespace != table.DataSet.Namespace)
                {
                    this.Namespace = table.Namespace;
                }
                // Prefix, capacity and display expression are copied as they are. No columns are
                // copied here; Merge adds them later.
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
                this.DisplayExpression = table.DisplayExpression;
            }

            /// <summary>
            /// Browsable(false) hides this row count from property grids.
            /// </summary>
            [Browsable(false)]
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// The column accessors are internal, so code outside the assembly reaches values
            /// through TasksRow properties instead.
            /// </summary>
            internal DataColumn NodeIDColumn
            {
                get { return this.columnNodeID; }
            }

            internal DataColumn ParentNodeIDColumn
            {
                get { return this.columnParentNodeID; }
            }

            internal DataColumn TitleColumn
            {
                get { return this.columnTitle; }
            }

            internal DataColumn ImageIndexColumn
            {
                get { return this.columnImageIndex; }
            }

            internal DataColumn SelectedImageIndexColumn
            {
                get { return this.columnSelectedImageIndex; }
            }

            internal DataColumn ObjectIDColumn
            {
                get { return this.columnObjectID; }
            }

            internal DataColumn ObjectTypeIDColumn
            {
                get { return this.columnObjectTypeID; }
            }

            internal DataColumn CheckedColumn
            {
                get { return this.columnChecked; }
            }

            internal DataColumn NamedRangeColumn
            {
                get { return this.columnNamedRange; }
            }

            internal DataColumn NodeValueColumn
            {
                get { return this.columnNodeValue; }
            }

            internal DataColumn ActiveIDColumn
            {
                get { return this.columnActiveID; }
            }

            internal DataColumn LastUpdateTimeColumn
            {
                get { return this.columnLastUpdateTime; }
            }

            internal DataColumn SortOrderColumn
            {
                get { return this.columnSortOrder; }
            }

            internal DataColumn DescriptionColumn
            {
                get { return this.columnDescription; }
            }

            internal DataColumn DueDateColumn
            {
                get { return this.columnDueDate; }
            }

            internal DataColumn PriorityColumn
            {
                get { return this.columnPriority; }
            }

            internal DataColumn ExpandedColumn
            {
                get { return this.columnExpanded; }
            }

            internal DataColumn PrivateColumn
            {
                get { return this.columnPrivate; }
            }

            internal DataColumn WorkingColumn
            {
                get { return this.columnWorking; }
            }

            internal DataColumn EstWorkHoursColumn
            {
                get { return this.columnEstWorkHours; }
            }

            /// <summary>
            /// Rows[index] throws for an index outside 0 to Count − 1. The cast holds because
            /// NewRowFromBuilder makes every row a TasksRow.
            /// </summary>
            public TasksRow this[int index]
            {
                get { return (TasksRow)this.Rows[index]; }
            }

            /// <summary>
            /// The four typed events are raised from the overridden On... methods below, right
            /// after the matching base DataTable event.
            /// </summary>
            public event TasksRowChangeEventHandler TasksRowChanged;

            public event TasksRowChangeEventHandler TasksRowChanging;

            public event TasksRowChangeEventHandler TasksRowDeleted;

            public event TasksRowChangeEventHandler TasksRowDeleting;

            /// <summary>
            /// Adds an already built row, for example one from NewTasksRow. Rows.Add runs the key
            /// and foreign-key checks.
            /// </summary>
            public void AddTasksRow(TasksRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// The arguments must come in the column order of InitClass, because they are packed
            /// into ItemArray by position. parentPriorityRowByPriorityTasks must not be null, since
            /// its first column is read directly.
            /// </summary>
            public TasksRow AddTasksRow(string NodeID, string ParentNodeID, string Title, long ImageIndex, long SelectedImageIndex, string ObjectID, long ObjectTypeID, bool Checked, string NamedRange, string NodeValue, long ActiveID, DateTime LastUpdateTime, long SortOrder, string Description, DateTime DueDate, PriorityRow parentPriorityRowByPriorityTasks, bool Expanded, bool Private, string Working, float EstWorkHours)
            {
                // NewRow applies the column defaults first, but ItemArray then overwrites every
                // column with the given values.
                TasksRow rowTasksRow = (TasksRow)this.NewRow();
                // The sixteenth value is the priority row's first column, its ID. For example, a
                // priority row with ID 2 stores 2 in Tasks.Priority, which is what the
                // PriorityTasks foreign key checks.
                rowTasksRow.ItemArray = new object[] {
                        NodeID,
                        ParentNodeID,
                        Title,
                        ImageIndex,
                        SelectedImageIndex,
                        ObjectID,
                        ObjectTypeID,
                        Checked,
                        NamedRange,
                        NodeValue,
                        ActiveID,
                        LastUpdateTime,
                        SortOrder,
                        Description,
                        DueDate,
                        parentPriorityRowByPriorityTasks[0],
                        Expanded,
                        Private,
                        Working,
                        EstWorkHours};
                // Rows.Add throws if NodeID is null or already present (ignoring case), or if the
                // Priority value has no matching priority ID.
                this.Rows.Add(rowTasksRow);
                return rowTasksRow;
            }

            /// <summary>
            /// Rows.Find works because the NodeIDKey constraint made NodeID the primary key. It
            /// returns null when no row matches, and the match ignores case.
            /// </summary>
            public TasksRow FindByNodeID(string NodeID)
            {
                return (TasksRow)this.Rows.Find(new object[] { NodeID });
            }

            /// <summary>
            /// Enumerating yields the rows in collection order, as DataRow objects typed at run
            /// time as TasksRow.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// base.Clone builds the copy through CreateInstance, and InitVars then binds the
            /// copy's column fields to its own columns.
            /// </summary>
            public override DataTable Clone()
            {
                TasksDataTable cln = (TasksDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Returns a fresh typed instance so Clone and Copy produce a TasksDataTable instead of
            /// a plain DataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new TasksDataTable();
            }

            /// <summary>
            /// Looks each column up by name, and any missing column leaves its field null. Row
            /// accessors that go through a null field then fail, so this must run whenever columns
            /// come from a merge or a clone.
            /// </summary>
            internal void InitVars()
            {
                this.columnNodeID = this.Columns["NodeID"];
                this.columnParentNodeID = this.Columns["ParentNodeID"];
                this.columnTitle = this.Columns["Title"];
                this.columnImageIndex = this.Columns["ImageIndex"];
                this.columnSelectedImageIndex = this.Columns["SelectedImageIndex"];
                this.columnObjectID = this.Columns["ObjectID"];
                this.columnObjectTypeID = this.Columns["ObjectTypeID"];
                this.columnChecked = this.Columns["Checked"];
                this.columnNamedRange = this.Columns["NamedRange"];
                this.columnNodeValue = this.Columns["NodeValue"];
                this.columnActiveID = this.Columns["ActiveID"];
                this.columnLastUpdateTime = this.Columns["LastUpdateTime"];
                this.columnSortOrder = this.Columns["SortOrder"];
                this.columnDescription = this.Columns["Description"];
                this.columnDueDate = this.Columns["DueDate"];
                this.columnPriority = this.Columns["Priority"];
                this.columnExpanded = this.Columns["Expanded"];
                this.columnPrivate = this.Columns["Private"];
                this.columnWorking = this.Columns["Working"];
                this.columnEstWorkHours = this.Columns["EstWorkHours"];
            }

            /// <summary>
            /// Adds the columns in the order that AddTasksRow's ItemArray relies on, then sets the
            /// key and the defaults.
            /// </summary>
            private void InitClass()
            {
                // MappingType.Element writes each column as a child element rather than an
                // attribute when the table is saved as XML.
                this.columnNodeID = new DataColumn("NodeID", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnNodeID);
                this.columnParentNodeID = new DataColumn("ParentNodeID", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnParentNodeID);
                this.columnTitle = new DataColumn("Title", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnTitle);
                this.columnImageIndex = new DataColumn("ImageIndex", typeof(long), null, MappingType.Element);
                this.Columns.Add(this.columnImageIndex);
                this.columnSelectedImageIndex = new DataColumn("SelectedImageIndex", typeof(long), null, MappingType.Element);
                this.Columns.Add(this.columnSelectedImageIndex);
                this.columnObjectID = new DataColumn("ObjectID", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnObjectID);
                this.columnObjectTypeID = new DataColumn("ObjectTypeID", typeof(long), null, MappingType.Element);
                this.Columns.Add(this.columnObjectTypeID);
                this.columnChecked = new DataColumn("Checked", typeof(bool), null, MappingType.Element);
                this.Columns.Add(this.columnChecked);
                this.columnNamedRange = new DataColumn("NamedRange", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnNamedRange);
                this.columnNodeValue = new DataColumn("NodeValue", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnNodeValue);
                this.columnActiveID = new DataColumn("ActiveID", typeof(long), null, MappingType.Element);
                this.Columns.Add(this.columnActiveID);
                this.columnLastUpdateTime = new DataColumn("LastUpdateTime", typeof(DateTime), null, MappingType.Element);
                this.Columns.Add(this.columnLastUpdateTime);
                this.columnSortOrder = new DataColumn("SortOrder", typeof(long), null, MappingType.Element);
                this.Columns.Add(this.columnSortOrder);
                this.columnDescription = new DataColumn("Description", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnDescription);
                this.columnDueDate = new DataColumn("DueDate", typeof(DateTime), null, MappingType.Element);
                this.Columns.Add(this.columnDueDate);
                this.columnPriority = new DataColumn("Priority", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnPriority);
                this.columnExpanded = new DataColumn("Expanded", typeof(bool), null, MappingType.Element);
                this.Columns.Add(this.columnExpanded);
                this.columnPrivate = new DataColumn("Private", typeof(bool), null, MappingType.Element);
                this.Columns.Add(this.columnPrivate);
                this.columnWorking = new DataColumn("Working", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnWorking);
                this.columnEstWorkHours = new DataColumn("EstWorkHours", typeof(float), null, MappingType.Element);
                this.Columns.Add(this.columnEstWorkHours);
                // The last argument true makes this constraint the table's primary key, which
                // FindByNodeID needs.
                this.Constraints.Add(new UniqueConstraint("NodeIDKey", new DataColumn[] { this.columnNodeID }, true));
                // NodeID is the only column here marked non-nullable, so a row with no NodeID
                // cannot be added.
                this.columnNodeID.AllowDBNull = false;
                this.columnNodeID.Unique = true;
                // Rows from NewTasksRow start with these values instead of DBNull, so their typed
                // getters do not throw. ActiveID starts at 1 and the other four start at 0.
                this.columnImageIndex.DefaultValue = 0;
                this.columnSelectedImageIndex.DefaultValue = 0;
                this.columnActiveID.DefaultValue = 1;
                this.columnSortOrder.DefaultValue = 0;
                this.columnPriority.DefaultValue = 0;
            }

            /// <summary>
            /// The new row is detached and carries the column defaults. It joins the table only
            /// through AddTasksRow or Rows.Add.
            /// </summary>
            public TasksRow NewTasksRow()
            {
                return (TasksRow)this.NewRow();
            }

            /// <summary>
            /// This override makes every row the table creates a TasksRow, which all the casts in
            /// this class depend on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TasksRow(builder);
            }

            /// <summary>
            /// DataTable uses this type when it allocates row arrays, which lets GetChildRows
            /// results be cast to TasksRow[].
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TasksRow);
            }

            /// <summary>
            /// The base call runs first, so plain RowChanged handlers see the change before
            /// TasksRowChanged handlers do. The null check skips building the event arguments when
            /// nobody has subscribed.
            /// </summary>
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (this.TasksRowChanged != null)
                {
                    this.TasksRowChanged(this, new TasksRowChangeEvent((TasksRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Raised before a change is committed. An exception thrown by a handler here
            /// propagates up through the change that triggered it.
            /// </summary>
            protected override void OnRowChanging(DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if (this.TasksRowChanging != null)
                {
                    this.TasksRowChanging(this, new TasksRowChangeEvent((TasksRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// By the time this fires the row is in the Deleted state, so its current values can no
            /// longer be read through the typed properties.
            /// </summary>
            protected override void OnRowDeleted(DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if (this.TasksRowDeleted != null)
                {
                    this.TasksRowDeleted(this, new TasksRowChangeEvent((TasksRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Fires before the delete takes place, while the row's values are still readable.
            /// </summary>
            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (this.TasksRowDeleting != null)
                {
                    this.TasksRowDeleting(this, new TasksRowChangeEvent((TasksRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Rows.Remove removes the row outright instead of only marking it Deleted, so the
            /// removal leaves no pending change to accept or reject.
            /// </summary>
            public void RemoveTasksRow(TasksRow row)
            {
                this.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed row for Tasks. Each property reads or writes one column through the owning table's
        /// cached column fields, and the Is/Set...Null pairs handle DBNull.
        /// </summary>
        [DebuggerStepThrough]
        public class TasksRow : DataRow
        {
            /// <summary>
            /// The owning table is cached once, since a row never moves to another table.
            /// </summary>
            private TasksDataTable tableTasks;

            /// <summary>
            /// Rows are created only through the table's NewRowFromBuilder, so this.Table is always
            /// a TasksDataTable here.
            /// </summary>
            internal TasksRow(DataRowBuilder rb) : base(rb)
            {
                this.tableTasks = (TasksDataTable)this.Table;
            }

            /// <summary>
            /// NodeID has no DBNull handling. On a new row whose NodeID has not been set yet, the
            /// cast fails with InvalidCastException instead of StrongTypingException.
            /// </summary>
            public string NodeID
            {
                get { return (string)this[this.tableTasks.NodeIDColumn]; }
                set { this[this.tableTasks.NodeIDColumn] = value; }
            }

            /// <summary>
            /// Casting DBNull to string throws InvalidCastException, which is rethrown as
            /// StrongTypingException. Callers should check IsParentNodeIDNull first when the value
            /// may be missing.
            /// </summary>
            public string ParentNodeID
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.ParentNodeIDColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.ParentNodeIDColumn] = value; }
            }

            /// <summary>
            /// A null Title makes this getter throw. Check IsTitleNull before reading.
            /// </summary>
            public string Title
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.TitleColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.TitleColumn] = value; }
            }

            /// <summary>
            /// Unboxing DBNull into long also fails with InvalidCastException, so a null ImageIndex
            /// throws just as the string columns do. New rows hold the default 0.
            /// </summary>
            public long ImageIndex
            {
                get
                {
                    try
                    {
                        return (long)this[this.tableTasks.ImageIndexColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.ImageIndexColumn] = value; }
            }

            /// <summary>
            /// SelectedImageIndex also starts at 0 on new rows, so it throws only after
            /// SetSelectedImageIndexNull or when loaded data has no value.
            /// </summary>
            public long SelectedImageIndex
            {
                get
                {
                    try
                    {
                        return (long)this[this.tableTasks.SelectedImageIndexColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.SelectedImageIndexColumn] = value; }
            }

            public string ObjectID
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.ObjectIDColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.ObjectIDColumn] = value; }
            }

            /// <summary>
            /// A long column: the stored value must be boxed as long, so the cast here fails for
            /// any other boxed type, just as for DBNull.
            /// </summary>
            public long ObjectTypeID
            {
                get
                {
                    try
                    {
                        return (long)this[this.tableTasks.ObjectTypeIDColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.ObjectTypeIDColumn] = value; }
            }

            /// <summary>
            /// Checked has no default, so on a new row this getter throws until a value is
            /// assigned.
            /// </summary>
            public bool Checked
            {
                get
                {
                    try
                    {
                        return (bool)this[this.tableTasks.CheckedColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.CheckedColumn] = value; }
            }

            public string NamedRange
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.NamedRangeColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.NamedRangeColumn] = value; }
            }

            public string NodeValue
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.NodeValueColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.NodeValueColumn] = value; }
            }

            /// <summary>
            /// ActiveID defaults to 1 on new rows, so this getter throws only if the column was
            /// explicitly set to null or loaded without a value.
            /// </summary>
            public long ActiveID
            {
                get
                {
                    try
                    {
                        return (long)this[this.tableTasks.ActiveIDColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.ActiveIDColumn] = value; }
            }

            /// <summary>
            /// DateTime columns have no defaults here, so LastUpdateTime and DueDate throw until
            /// they are set.
            /// </summary>
            public DateTime LastUpdateTime
            {
                get
                {
                    try
                    {
                        return (DateTime)this[this.tableTasks.LastUpdateTimeColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.LastUpdateTimeColumn] = value; }
            }

            /// <summary>
            /// SortOrder starts at 0 on new rows. A null value here throws StrongTypingException
            /// like the others.
            /// </summary>
            public long SortOrder
            {
                get
                {
                    try
                    {
                        return (long)this[this.tableTasks.SortOrderColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.SortOrderColumn] = value; }
            }

            public string Description
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTasks.DescriptionColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.DescriptionColumn] = value; }
            }

            public DateTime DueDate
            {
                get
                {
                    try
                    {
                        return (DateTime)this[this.tableTasks.DueDateColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.DueDateColumn] = value; }
            }

            /// <summary>
            /// An int, matching the Priority.ID type it must equal under the PriorityTasks foreign
            /// key. New rows default to 0.
            /// </summary>
            public int Priority
            {
                get
                {
                    try
                    {
                        return (int)this[this.tableTasks.PriorityColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTasks.PriorityColumn] = value; }
            }

            /// <summary>
            /// Unlike the properties above, this getter does not throw on DBNull. A null Expanded
            /// reads as true, so a row loaded without the value shows as expanded.
            /// </summary>
            public bool Expanded
            {
                get
                {
                    if (this.IsExpandedNull())
                    {
                        return true;
                    }
                    return (bool)this[this.tableTasks.ExpandedColumn];
                }
                set { this[this.tableTasks.ExpandedColumn] = value; }
            }

            /// <summary>
            /// A null Private reads as false instead of throwing.
            /// </summary>
            public bool Private
            {
                get
                {
                    if (this.IsPrivateNull())
                    {
                        return false;
                    }
                    return (bool)this[this.tableTasks.PrivateColumn];
                }
                set { this[this.tableTasks.PrivateColumn] = value; }
            }

            /// <summary>
            /// Working is a string column, and a null value reads as the text "false", not as a
            /// bool.
            /// </summary>
            public string Working
            {
                get
                {
                    if (this.IsWorkingNull())
                    {
                        return "false";
                    }
                    return (string)this[this.tableTasks.WorkingColumn];
                }
                set { this[this.tableTasks.WorkingColumn] = value; }
            }

            /// <summary>
            /// A null EstWorkHours reads as 0. A stored value must be boxed as float for the cast
            /// to succeed.
            /// </summary>
            public float EstWorkHours
            {
                get
                {
                    if (this.IsEstWorkHoursNull())
                    {
                        return 0f;
                    }
                    return (float)this[this.tableTasks.EstWorkHoursColumn];
                }
                set { this[this.tableTasks.EstWorkHoursColumn] = value; }
            }

            /// <summary>
            /// The parent priority is found through the PriorityTasks relation by name. Setting it
            /// copies the priority's ID into this row's Priority column.
            /// </summary>
            public OldTasksDB.PriorityRow PriorityRow
            {
                get { return (OldTasksDB.PriorityRow)this.GetParentRow(this.Table.ParentRelations["PriorityTasks"]); }
                set { this.SetParentRow(value, this.Table.ParentRelations["PriorityTasks"]); }
            }

            /// <summary>
            /// Each Is...Null method checks its column for DBNull, so callers can avoid the
            /// throwing getters. Each Set...Null method stores DBNull.
            /// </summary>
            public bool IsParentNodeIDNull()
            {
                return this.IsNull(this.tableTasks.ParentNodeIDColumn);
            }

            /// <summary>
            /// Convert.DBNull is DBNull.Value. Assigning it is the way to clear a column, since the
            /// typed setters take only non-null value types.
            /// </summary>
            public void SetParentNodeIDNull()
            {
                this[this.tableTasks.ParentNodeIDColumn] = Convert.DBNull;
            }

            public bool IsTitleNull()
            {
                return this.IsNull(this.tableTasks.TitleColumn);
            }

            public void SetTitleNull()
            {
                this[this.tableTasks.TitleColumn] = Convert.DBNull;
            }

            public bool IsImageIndexNull()
            {
                return this.IsNull(this.tableTasks.ImageIndexColumn);
            }

            public void SetImageIndexNull()
            {
                this[this.tableTasks.ImageIndexColumn] = Convert.DBNull;
            }

            public bool IsSelectedImageIndexNull()
            {
                return this.IsNull(this.tableTasks.SelectedImageIndexColumn);
            }

            public void SetSelectedImageIndexNull()
            {
                this[this.tableTasks.SelectedImageIndexColumn] = Convert.DBNull;
            }

            public bool IsObjectIDNull()
            {
                return this.IsNull(this.tableTasks.ObjectIDColumn);
            }

            public void SetObjectIDNull()
            {
                this[this.tableTasks.ObjectIDColumn] = Convert.DBNull;
            }

            public bool IsObjectTypeIDNull()
            {
                return this.IsNull(this.tableTasks.ObjectTypeIDColumn);
            }

            public void SetObjectTypeIDNull()
            {
                this[this.tableTasks.ObjectTypeIDColumn] = Convert.DBNull;
            }

            public bool IsCheckedNull()
            {
                return this.IsNull(this.tableTasks.CheckedColumn);
            }

            public void SetCheckedNull()
            {
                this[this.tableTasks.CheckedColumn] = Convert.DBNull;
            }

            public bool IsNamedRangeNull()
            {
                return this.IsNull(this.tableTasks.NamedRangeColumn);
            }

            public void SetNamedRangeNull()
            {
                this[this.tableTasks.NamedRangeColumn] = Convert.DBNull;
            }

            public bool IsNodeValueNull()
            {
                return this.IsNull(this.tableTasks.NodeValueColumn);
            }

            public void SetNodeValueNull()
            {
                this[this.tableTasks.NodeValueColumn] = Convert.DBNull;
            }

            public bool IsActiveIDNull()
            {
                return this.IsNull(this.tableTasks.ActiveIDColumn);
            }

            public void SetActiveIDNull()
            {
                this[this.tableTasks.ActiveIDColumn] = Convert.DBNull;
            }

            public bool IsLastUpdateTimeNull()
            {
                return this.IsNull(this.tableTasks.LastUpdateTimeColumn);
            }

            public void SetLastUpdateTimeNull()
            {
                this[this.tableTasks.LastUpdateTimeColumn] = Convert.DBNull;
            }

            public bool IsSortOrderNull()
            {
                return this.IsNull(this.tableTasks.SortOrderColumn);
            }

            public void SetSortOrderNull()
            {
                this[this.tableTasks.SortOrderColumn] = Convert.DBNull;
            }

            public bool IsDescriptionNull()
            {
                return this.IsNull(this.tableTasks.DescriptionColumn);
            }

            public void SetDescriptionNull()
            {
                this[this.tableTasks.DescriptionColumn] = Convert.DBNull;
            }

            public bool IsDueDateNull()
            {
                return this.IsNull(this.tableTasks.DueDateColumn);
            }

            public void SetDueDateNull()
            {
                this[this.tableTasks.DueDateColumn] = Convert.DBNull;
            }

            /// <summary>
            /// Priority never becomes null on new rows because of its default of 0, so this returns
            /// true only after SetPriorityNull or when loaded data has no value.
            /// </summary>
            public bool IsPriorityNull()
            {
                return this.IsNull(this.tableTasks.PriorityColumn);
            }

            /// <summary>
            /// A DBNull child value is exempt from foreign-key checks, so a task with a null
            /// Priority needs no matching priority row.
            /// </summary>
            public void SetPriorityNull()
            {
                this[this.tableTasks.PriorityColumn] = Convert.DBNull;
            }

            public bool IsExpandedNull()
            {
                return this.IsNull(this.tableTasks.ExpandedColumn);
            }

            /// <summary>
            /// After this, Expanded reads as true again through its getter's fallback.
            /// </summary>
            public void SetExpandedNull()
            {
                this[this.tableTasks.ExpandedColumn] = Convert.DBNull;
            }

            public bool IsPrivateNull()
            {
                return this.IsNull(this.tableTasks.PrivateColumn);
            }

            public void SetPrivateNull()
            {
                this[this.tableTasks.PrivateColumn] = Convert.DBNull;
            }

            public bool IsWorkingNull()
            {
                return this.IsNull(this.tableTasks.WorkingColumn);
            }

            public void SetWorkingNull()
            {
                this[this.tableTasks.WorkingColumn] = Convert.DBNull;
            }

            public bool IsEstWorkHoursNull()
            {
                return this.IsNull(this.tableTasks.EstWorkHoursColumn);
            }

            public void SetEstWorkHoursNull()
            {
                this[this.tableTasks.EstWorkHoursColumn] = Convert.DBNull;
            }
        }

        /// <summary>
        /// Event arguments for the four Tasks events. They carry the typed row and the action the
        /// base event reported.
        /// </summary>
        [DebuggerStepThrough]
        public class TasksRowChangeEvent : EventArgs
        {
            private TasksRow eventRow;
            private DataRowAction eventAction;

            public TasksRowChangeEvent(TasksRow row, DataRowAction action)
            {
                this.eventRow = row;
                this.eventAction = action;
            }

            public TasksRow Row
            {
                get { return this.eventRow; }
            }

            public DataRowAction Action
            {
                get { return this.eventAction; }
            }
        }

        /// <summary>
        /// Typed wrapper for the Priority table. It has four columns and an auto-numbered ID, and
        /// it is the parent side of the PriorityTasks relation.
        /// </summary>
        [DebuggerStepThrough]
        public class PriorityDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnID;
            private DataColumn columnForeColor;
            private DataColumn columnTitle;
            private DataColumn columnDefault;

            internal PriorityDataTable() : base("Priority")
            {
                this.InitClass();
            }

            /// <summary>
            /// Same shell-building rules as the TasksDataTable copy constructor: only table-level
            /// overrides are copied, and the columns come from the later Merge.
            /// </summary>
            internal PriorityDataTable(DataTable table) : base(table.TableName)
            {
                if (table.CaseSensitive != table.DataSet.CaseSensitive)
                {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if (table.Locale.ToString() != table.DataSet.Locale.ToString())
                {
                    this.Locale = table.Locale;
                }
                if (table.Namespace != table.DataSet.Namespace)
                {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
                this.DisplayExpression = table.DisplayExpression;
            }

            [Browsable(false)]
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Used by OldTasksDB.InitClass as the parent column of both the foreign key and the
            /// relation, so it must be bound before that code runs.
            /// </summary>
            internal DataColumn IDColumn
            {
                get { return this.columnID; }
            }

            internal DataColumn ForeColorColumn
            {
                get { return this.columnForeColor; }
            }

            internal DataColumn TitleColumn
            {
                get { return this.columnTitle; }
            }

            internal DataColumn DefaultColumn
            {
                get { return this.columnDefault; }
            }

            public PriorityRow this[int index]
            {
                get { return (PriorityRow)this.Rows[index]; }
            }

            public event PriorityRowChangeEventHandler PriorityRowChanged;

            public event PriorityRowChangeEventHandler PriorityRowChanging;

            public event PriorityRowChangeEventHandler PriorityRowDeleted;

            public event PriorityRowChangeEventHandler PriorityRowDeleting;

            public void AddPriorityRow(PriorityRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Values go in by column position, so ForeColor, Title and Default fill columns two to
            /// four.
            /// </summary>
            public PriorityRow AddPriorityRow(string ForeColor, string Title, bool Default)
            {
                PriorityRow rowPriorityRow = (PriorityRow)this.NewRow();
                // Null in the ID slot leaves the auto-increment value in place. On a fresh table
                // the first added row gets ID 1 and the next gets 2.
                rowPriorityRow.ItemArray = new object[] {
                        null,
                        ForeColor,
                        Title,
                        Default};
                // Rows.Add throws if the ID collides with an existing priority's ID.
                this.Rows.Add(rowPriorityRow);
                return rowPriorityRow;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// The copy is built through CreateInstance, then its column fields are re-bound to its
            /// own columns.
            /// </summary>
            public override DataTable Clone()
            {
                PriorityDataTable cln = (PriorityDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance()
            {
                return new PriorityDataTable();
            }

            /// <summary>
            /// Any column missing from a merged schema leaves its field null, and PriorityRow
            /// accessors for that column then fail.
            /// </summary>
            internal void InitVars()
            {
                this.columnID = this.Columns["ID"];
                this.columnForeColor = this.Columns["ForeColor"];
                this.columnTitle = this.Columns["Title"];
                this.columnDefault = this.Columns["Default"];
            }

            /// <summary>
            /// The auto-increment settings below apply only to this default schema. Tables rebuilt
            /// from a schema get whatever the schema declares.
            /// </summary>
            private void InitClass()
            {
                this.columnID = new DataColumn("ID", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnID);
                this.columnForeColor = new DataColumn("ForeColor", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnForeColor);
                this.columnTitle = new DataColumn("Title", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnTitle);
                this.columnDefault = new DataColumn("Default", typeof(bool), null, MappingType.Element);
                this.Columns.Add(this.columnDefault);
                // The false argument means this unique key is not made a primary key, so the table
                // has no Find by ID. The ID is still unique because of the constraint.
                this.Constraints.Add(new UniqueConstraint("PriorityKey", new DataColumn[] { this.columnID }, false));
                // IDs start at the seed of 1 and rise by the default step of 1 for each new row.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = 1;
                this.columnID.AllowDBNull = false;
                this.columnID.Unique = true;
            }

            /// <summary>
            /// The detached row already holds the next auto-increment ID.
            /// </summary>
            public PriorityRow NewPriorityRow()
            {
                return (PriorityRow)this.NewRow();
            }

            /// <summary>
            /// Makes NewRow, the indexer and the events work with PriorityRow objects.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PriorityRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(PriorityRow);
            }

            /// <summary>
            /// The base event fires first, then the typed PriorityRowChanged event if anyone
            /// subscribed.
            /// </summary>
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (this.PriorityRowChanged != null)
                {
                    this.PriorityRowChanged(this, new PriorityRowChangeEvent((PriorityRow)e.Row, e.Action));
                }
            }

            protected override void OnRowChanging(DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if (this.PriorityRowChanging != null)
                {
                    this.PriorityRowChanging(this, new PriorityRowChangeEvent((PriorityRow)e.Row, e.Action));
                }
            }

            protected override void OnRowDeleted(DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if (this.PriorityRowDeleted != null)
                {
                    this.PriorityRowDeleted(this, new PriorityRowChangeEvent((PriorityRow)e.Row, e.Action));
                }
            }

            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (this.PriorityRowDeleting != null)
                {
                    this.PriorityRowDeleting(this, new PriorityRowChangeEvent((PriorityRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Removing a priority through Rows.Remove drops it without leaving a Deleted row
            /// behind for change tracking.
            /// </summary>
            public void RemovePriorityRow(PriorityRow row)
            {
                this.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed row for Priority, with accessors for its columns and a lookup of the tasks that
        /// reference it.
        /// </summary>
        [DebuggerStepThrough]
        public class PriorityRow : DataRow
        {
            private PriorityDataTable tablePriority;

            internal PriorityRow(DataRowBuilder rb) : base(rb)
            {
                this.tablePriority = (PriorityDataTable)this.Table;
            }

            /// <summary>
            /// ID is non-nullable and auto-numbered, so its getter has no DBNull handling.
            /// Assigning a new value cascades to the Priority column of matching tasks.
            /// </summary>
            public int ID
            {
                get { return (int)this[this.tablePriority.IDColumn]; }
                set { this[this.tablePriority.IDColumn] = value; }
            }

            /// <summary>
            /// A null ForeColor throws StrongTypingException. Check IsForeColorNull first.
            /// </summary>
            public string ForeColor
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablePriority.ForeColorColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tablePriority.ForeColorColumn] = value; }
            }

            public string Title
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablePriority.TitleColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tablePriority.TitleColumn] = value; }
            }

            /// <summary>
            /// Default is a nullable bool, so reading it on a row where it was never set throws
            /// StrongTypingException.
            /// </summary>
            public bool Default
            {
                get
                {
                    try
                    {
                        return (bool)this[this.tablePriority.DefaultColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tablePriority.DefaultColumn] = value; }
            }

            public bool IsForeColorNull()
            {
                return this.IsNull(this.tablePriority.ForeColorColumn);
            }

            public void SetForeColorNull()
            {
                this[this.tablePriority.ForeColorColumn] = Convert.DBNull;
            }

            public bool IsTitleNull()
            {
                return this.IsNull(this.tablePriority.TitleColumn);
            }

            public void SetTitleNull()
            {
                this[this.tablePriority.TitleColumn] = Convert.DBNull;
            }

            public bool IsDefaultNull()
            {
                return this.IsNull(this.tablePriority.DefaultColumn);
            }

            public void SetDefaultNull()
            {
                this[this.tablePriority.DefaultColumn] = Convert.DBNull;
            }

            /// <summary>
            /// Returns the tasks whose Priority equals this row's ID, or an empty array if none
            /// match. The cast relies on TasksDataTable.GetRowType so the array is created as
            /// TasksRow[].
            /// </summary>
            public TasksRow[] GetTasksRows()
            {
                return (TasksRow[])this.GetChildRows(this.Table.ChildRelations["PriorityTasks"]);
            }
        }

        /// <summary>
        /// Event arguments for the Priority events, carrying the typed row and the action.
        /// </summary>
        [DebuggerStepThrough]
        public class PriorityRowChangeEvent : EventArgs
        {
            private PriorityRow eventRow;
            private DataRowAction eventAction;

            public PriorityRowChangeEvent(PriorityRow row, DataRowAction action)
            {
                this.eventRow = row;
                this.eventAction = action;
            }

            public PriorityRow Row
            {
                get { return this.eventRow; }
            }

            public DataRowAction Action
            {
                get { return this.eventAction; }
            }
        }

        /// <summary>
        /// Typed wrapper for TaskHistory. It has four columns and no primary key, so identical
        /// history entries can coexist. Its ParentNodeID is the child side of the TasksHistory
        /// foreign key.
        /// </summary>
        [DebuggerStepThrough]
        public class TaskHistoryDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnParentNodeID;
            private DataColumn columntime;
            private DataColumn columndesc;
            private DataColumn columntype;

            internal TaskHistoryDataTable() : base("TaskHistory")
            {
                this.InitClass();
            }

            /// <summary>
            /// Shell builder used during deserialization and XML reading. Its columns come from the
            /// later Merge.
            /// </summary>
            internal TaskHistoryDataTable(DataTable table) : base(table.TableName)
            {
                if (table.CaseSensitive != table.DataSet.CaseSensitive)
                {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if (table.Locale.ToString() != table.DataSet.Locale.ToString())
                {
                    this.Locale = table.Locale;
                }
                if (table.Namespace != table.DataSet.Namespace)
                {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
                this.DisplayExpression = table.DisplayExpression;
            }

            [Browsable(false)]
            public int Count
            {
                get { return this.Rows.Count; }
            }

            internal DataColumn ParentNodeIDColumn
            {
                get { return this.columnParentNodeID; }
            }

            /// <summary>
            /// These accessor names use the lower-case column names time, desc and type exactly as
            /// stored.
            /// </summary>
            internal DataColumn timeColumn
            {
                get { return this.columntime; }
            }

            internal DataColumn descColumn
            {
                get { return this.columndesc; }
            }

            internal DataColumn typeColumn
            {
                get { return this.columntype; }
            }

            public TaskHistoryRow this[int index]
            {
                get { return (TaskHistoryRow)this.Rows[index]; }
            }

            public event TaskHistoryRowChangeEventHandler TaskHistoryRowChanged;

            public event TaskHistoryRowChangeEventHandler TaskHistoryRowChanging;

            public event TaskHistoryRowChangeEventHandler TaskHistoryRowDeleted;

            public event TaskHistoryRowChangeEventHandler TaskHistoryRowDeleting;

            public void AddTaskHistoryRow(TaskHistoryRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Values are packed by position in the column order of InitClass. A non-null
            /// ParentNodeID must match an existing task's NodeID or Rows.Add throws.
            /// </summary>
            public TaskHistoryRow AddTaskHistoryRow(string ParentNodeID, DateTime time, string desc, string type)
            {
                TaskHistoryRow rowTaskHistoryRow = (TaskHistoryRow)this.NewRow();
                rowTaskHistoryRow.ItemArray = new object[] {
                        ParentNodeID,
                        time,
                        desc,
                        type};
                this.Rows.Add(rowTaskHistoryRow);
                return rowTaskHistoryRow;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// The copy is built through CreateInstance, then its column fields are re-bound by
            /// name.
            /// </summary>
            public override DataTable Clone()
            {
                TaskHistoryDataTable cln = (TaskHistoryDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance()
            {
                return new TaskHistoryDataTable();
            }

            /// <summary>
            /// Column lookups are by name, and these names are case-sensitive to match the
            /// lower-case columns.
            /// </summary>
            internal void InitVars()
            {
                this.columnParentNodeID = this.Columns["ParentNodeID"];
                this.columntime = this.Columns["time"];
                this.columndesc = this.Columns["desc"];
                this.columntype = this.Columns["type"];
            }

            /// <summary>
            /// No key or defaults are set, so every column of a new history row starts as DBNull.
            /// </summary>
            private void InitClass()
            {
                this.columnParentNodeID = new DataColumn("ParentNodeID", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnParentNodeID);
                this.columntime = new DataColumn("time", typeof(DateTime), null, MappingType.Element);
                this.Columns.Add(this.columntime);
                this.columndesc = new DataColumn("desc", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columndesc);
                this.columntype = new DataColumn("type", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columntype);
            }

            /// <summary>
            /// Because nothing has a default, every typed getter except desc throws on this row
            /// until values are assigned.
            /// </summary>
            public TaskHistoryRow NewTaskHistoryRow()
            {
                return (TaskHistoryRow)this.NewRow();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TaskHistoryRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TaskHistoryRow);
            }

            /// <summary>
            /// The base event is raised first, then TaskHistoryRowChanged if it has subscribers.
            /// </summary>
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (this.TaskHistoryRowChanged != null)
                {
                    this.TaskHistoryRowChanged(this, new TaskHistoryRowChangeEvent((TaskHistoryRow)e.Row, e.Action));
                }
            }

            protected override void OnRowChanging(DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if (this.TaskHistoryRowChanging != null)
                {
                    this.TaskHistoryRowChanging(this, new TaskHistoryRowChangeEvent((TaskHistoryRow)e.Row, e.Action));
                }
            }

            protected override void OnRowDeleted(DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if (this.TaskHistoryRowDeleted != null)
                {
                    this.TaskHistoryRowDeleted(this, new TaskHistoryRowChangeEvent((TaskHistoryRow)e.Row, e.Action));
                }
            }

            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (this.TaskHistoryRowDeleting != null)
                {
                    this.TaskHistoryRowDeleting(this, new TaskHistoryRowChangeEvent((TaskHistoryRow)e.Row, e.Action));
                }
            }

            public void RemoveTaskHistoryRow(TaskHistoryRow row)
            {
                this.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed row for TaskHistory. Its accessors throw on DBNull, except desc, which substitutes
        /// a value.
        /// </summary>
        [DebuggerStepThrough]
        public class TaskHistoryRow : DataRow
        {
            private TaskHistoryDataTable tableTaskHistory;

            internal TaskHistoryRow(DataRowBuilder rb) : base(rb)
            {
                this.tableTaskHistory = (TaskHistoryDataTable)this.Table;
            }

            public string ParentNodeID
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTaskHistory.ParentNodeIDColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTaskHistory.ParentNodeIDColumn] = value; }
            }

            /// <summary>
            /// time is a DateTime and has no default, so reading it on a new row throws until it is
            /// set.
            /// </summary>
            public DateTime time
            {
                get
                {
                    try
                    {
                        return (DateTime)this[this.tableTaskHistory.timeColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTaskHistory.timeColumn] = value; }
            }

            /// <summary>
            /// A null desc reads as a single space instead of throwing, so callers always get a
            /// non-empty string.
            /// </summary>
            public string desc
            {
                get
                {
                    if (this.IsdescNull())
                    {
                        return " ";
                    }
                    return (string)this[this.tableTaskHistory.descColumn];
                }
                set { this[this.tableTaskHistory.descColumn] = value; }
            }

            public string type
            {
                get
                {
                    try
                    {
                        return (string)this[this.tableTaskHistory.typeColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[this.tableTaskHistory.typeColumn] = value; }
            }

            public bool IsParentNodeIDNull()
            {
                return this.IsNull(this.tableTaskHistory.ParentNodeIDColumn);
            }

            /// <summary>
            /// Clearing ParentNodeID detaches this entry from the foreign-key check, since null
            /// child values are not matched against Tasks.
            /// </summary>
            public void SetParentNodeIDNull()
            {
                this[this.tableTaskHistory.ParentNodeIDColumn] = Convert.DBNull;
            }

            public bool IstimeNull()
            {
                return this.IsNull(this.tableTaskHistory.timeColumn);
            }

            public void SettimeNull()
            {
                this[this.tableTaskHistory.timeColumn] = Convert.DBNull;
            }

            public bool IsdescNull()
            {
                return this.IsNull(this.tableTaskHistory.descColumn);
            }

            public void SetdescNull()
            {
                this[this.tableTaskHistory.descColumn] = Convert.DBNull;
            }

            public bool IstypeNull()
            {
                return this.IsNull(this.tableTaskHistory.typeColumn);
            }

            public void SettypeNull()
            {
                this[this.tableTaskHistory.typeColumn] = Convert.DBNull;
            }
        }

        /// <summary>
        /// Event arguments for the TaskHistory events, carrying the typed row and the reported
        /// action.
        /// </summary>
        [DebuggerStepThrough]
        public class TaskHistoryRowChangeEvent : EventArgs
        {
            private TaskHistoryRow eventRow;
            private DataRowAction eventAction;

            public TaskHistoryRowChangeEvent(TaskHistoryRow row, DataRowAction action)
            {
                this.eventRow = row;
                this.eventAction = action;
            }

            public TaskHistoryRow Row
            {
                get { return this.eventRow; }
            }

            public DataRowAction Action
            {
                get { return this.eventAction; }
            }
        }
    }
}
