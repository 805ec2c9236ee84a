/*
 * Shows the task rows of _taskulon.TasksDB.TaskList as a tree, with each TreeNode's Name set to
 * its row's NodeID and its Tag holding the TaskListRow. Load builds the tree once from the table,
 * ordered by SortOrder. After that, most context-menu commands and drag-and-drop only edit rows:
 * parent, SortOrder, Checked, Private or Expanded. The tree follows through the table's row
 * events, which are queued with BeginInvoke to taskListRowChanged and handled in
 * PForm_taskListRowChanged; that handler adds, removes, reparents or reorders nodes.
 * _selectByMouse decides whether a new selection opens a detail window, and _isLoading keeps
 * expand and collapse done by code from being written back to rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static Taskulon.Database.Tasks;
using Taskulon.PluginInterface;
using Taskulon.PluginInterface.Database;

namespace Taskulon.TreeViewer
{
    /// <summary>
    /// Its only constructor takes the ITaskulon host, whose TasksDB it reads and edits and whose
    /// detail windows it opens and closes.
    /// </summary>
    public class PForm : Form, IPluggableForm, IOwnedForm
    {
        /// <summary>
        /// Format name the drag handlers ask for; ItemDrag passes the TreeNode itself to
        /// DoDragDrop, so the data is stored under the type's full name.
        /// </summary>
        internal const string NodeObjectName = "System.Windows.Forms.TreeNode";

        private System.ComponentModel.IContainer components = null;
        private TreeViewEX treeViewEX1;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem contextMenu_New;
        private System.Windows.Forms.MenuItem contextMenu_Child;
        private System.Windows.Forms.MenuItem contextMenu_SepComplete;
        private System.Windows.Forms.MenuItem contextMenu_Complete;
        private System.Windows.Forms.MenuItem contextMenu_Private;
        private System.Windows.Forms.MenuItem contextMenu_SepMove;
        private System.Windows.Forms.MenuItem contextMenu_MoveUP;
        private System.Windows.Forms.MenuItem contextMenu_MoveDOWN;
        private System.Windows.Forms.MenuItem contextMenu_MoveROOT;
        private System.Windows.Forms.MenuItem contextMenu_SepDelete;
        private System.Windows.Forms.MenuItem contextMenu_DELETE;
        private System.Windows.Forms.MenuItem contextMenu_Sort;
        private System.Windows.Forms.MenuItem contextMenu_SortPriority;
        private System.Windows.Forms.MenuItem contextMenu_SortAlpha;

        private ITaskulon _taskulon;

        /// <summary>
        /// Only LEFT lets AfterSelect open a detail window. Handlers that change the selection from
        /// code set RIGHT first, so that selection opens nothing.
        /// </summary>
        private SelectByMouse _selectByMouse = SelectByMouse.RIGHT;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Unhooks the handlers, including those on the shared task table, which holds a
            // reference to this form through them. The empty catch lets disposal carry on if any
            // of these objects is null.
            try {
                Load -= new EventHandler(this.PForm_Load);
                this.contextMenu.Popup -= new EventHandler(this.contextMenu_Popup);
                this.contextMenu_New.Click -= new EventHandler(this.contextMenu_New_Click);
                this.contextMenu_Child.Click -= new EventHandler(this.contextMenu_Child_Click);
                this.treeViewEX1.MouseDown -= new MouseEventHandler(this.treeViewEX1_MouseDown);
                this.treeViewEX1.AfterSelect -= new TreeViewEventHandler(this.treeViewEX1_AfterSelect);
                _taskulon.TasksDB.TaskList.TaskListRowChanged -= new TaskListRowChangeEventHandler(this.TaskList_TaskListRowChanged);
                _taskulon.TasksDB.TaskList.TaskListRowDeleting -= new TaskListRowChangeEventHandler(this.TaskList_TaskListRowDeleting);
            }
            catch {}

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Only SortAlpha's Click is wired here; the constructor wires every other menu item and
        /// tree event.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeViewEX1 = new TreeViewEX();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.contextMenu_New = new System.Windows.Forms.MenuItem();
            this.contextMenu_Child = new System.Windows.Forms.MenuItem();
            this.contextMenu_SepComplete = new System.Windows.Forms.MenuItem();
            this.contextMenu_Complete = new System.Windows.Forms.MenuItem();
            this.contextMenu_Private = new System.Windows.Forms.MenuItem();
            this.contextMenu_SepMove = new System.Windows.Forms.MenuItem();
            this.contextMenu_Sort = new System.Windows.Forms.MenuItem();
            this.contextMenu_SortPriority = new System.Windows.Forms.MenuItem();
            this.contextMenu_MoveUP = new System.Windows.Forms.MenuItem();
            this.contextMenu_MoveDOWN = new System.Windows.Forms.MenuItem();
            this.contextMenu_MoveROOT = new System.Windows.Forms.MenuItem();
            this.contextMenu_SepDelete = new System.Windows.Forms.MenuItem();
            this.contextMenu_DELETE = new System.Windows.Forms.MenuItem();
            this.contextMenu_SortAlpha = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // treeViewEX1
            // 
            this.treeViewEX1.AllowDrop = true;
            this.treeViewEX1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewEX1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.treeViewEX1.Location = new System.Drawing.Point(0, 0);
            this.treeViewEX1.Name = "treeViewEX1";
            this.treeViewEX1.Size = new System.Drawing.Size(185, 271);
            this.treeViewEX1.TabIndex = 0;
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenu_New,
            this.contextMenu_Child,
            this.contextMenu_SepComplete,
            this.contextMenu_Complete,
            this.contextMenu_Private,
            this.contextMenu_SepMove,
            this.contextMenu_Sort,
            this.contextMenu_MoveUP,
            this.contextMenu_MoveDOWN,
            this.contextMenu_MoveROOT,
            this.contextMenu_SepDelete,
            this.contextMenu_DELETE});
            // 
            // contextMenu_New
            // 
            this.contextMenu_New.Index = 0;
            this.contextMenu_New.Text = "New Task";
            // 
            // contextMenu_Child
            // 
            this.contextMenu_Child.Index = 1;
            this.contextMenu_Child.Text = "New Child Task";
            // 
            // contextMenu_SepComplete
            // 
            this.contextMenu_SepComplete.Index = 2;
            this.contextMenu_SepComplete.Text = "-";
            // 
            // contextMenu_Complete
            // 
            this.contextMenu_Complete.Index = 3;
            this.contextMenu_Complete.Text = "(In)Complete";
            // 
            // contextMenu_Private
            // 
            this.contextMenu_Private.Index = 4;
            this.contextMenu_Private.Text = "Private/Public";
            // 
            // contextMenu_SepMove
            // 
            this.contextMenu_SepMove.Index = 5;
            this.contextMenu_SepMove.Text = "-";
            // 
            // contextMenu_Sort
            // 
            this.contextMenu_Sort.Index = 6;
            this.contextMenu_Sort.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.contextMenu_SortAlpha,
            this.contextMenu_SortPriority});
            this.contextMenu_Sort.Text = "Sort";
            // 
            // contextMenu_SortPriority
            // 
            this.contextMenu_SortPriority.Index = 1;
            this.contextMenu_SortPriority.Text = "Sort By Priority";
            // 
            // contextMenu_MoveUP
            // 
            this.contextMenu_MoveUP.Index = 7;
            this.contextMenu_MoveUP.Text = "Move Up";
            // 
            // contextMenu_MoveDOWN
            // 
            this.contextMenu_MoveDOWN.Index = 8;
            this.contextMenu_MoveDOWN.Text = "Move Down";
            // 
            // contextMenu_MoveROOT
            // 
            this.contextMenu_MoveROOT.Index = 9;
            this.contextMenu_MoveROOT.Text = "Move to Root";
            // 
            // contextMenu_SepDelete
            // 
            this.contextMenu_SepDelete.Index = 10;
            this.contextMenu_SepDelete.Text = "-";
            // 
            // contextMenu_DELETE
            // 
            this.contextMenu_DELETE.Index = 11;
            this.contextMenu_DELETE.Text = "Delete Task (+Child Tasks)";
            // 
            // contextMenu_SortAlpha
            // 
            this.contextMenu_SortAlpha.Index = 0;
            this.contextMenu_SortAlpha.Text = "Alphabetize";
            this.contextMenu_SortAlpha.Click += new System.EventHandler(this.contextMenu_SortAlpha_Click);
            // 
            // PForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(185, 271);
            this.ControlBox = false;
            this.Controls.Add(this.treeViewEX1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PForm";
            this.Text = "PForm";
            this.ResumeLayout(false);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// _taskulon is stored first because the table subscriptions below read _taskulon.TasksDB.
        /// </summary>
        public PForm(ITaskulon taskulon)
        {
            this._taskulon = taskulon;
            // Creates the controls and menu items, so it must run before any of them is wired.
            InitializeComponent();
            Load += new EventHandler(this.PForm_Load);
            contextMenu.Popup += new EventHandler(this.contextMenu_Popup);
            // Attaching the menu to the tree makes it pop up on a right click over the tree, after
            // MouseDown has set the selection that Popup reads.
            treeViewEX1.ContextMenu = this.contextMenu;
            contextMenu_New.Click += new EventHandler(this.contextMenu_New_Click);
            contextMenu_Child.Click += new EventHandler(this.contextMenu_Child_Click);
            treeViewEX1.MouseDown += new MouseEventHandler(this.treeViewEX1_MouseDown);
            treeViewEX1.AfterSelect += new TreeViewEventHandler(this.treeViewEX1_AfterSelect);
            
            // The form's own event is the target of the BeginInvoke calls in the table handlers,
            // so row changes reach PForm_taskListRowChanged on the tree's thread.
            this.taskListRowChanged += new TaskListRowChangedEventHandler(this.PForm_taskListRowChanged);

            // Both table events go to handlers that only queue the change; Dispose removes these
            // two subscriptions.
            _taskulon.TasksDB.TaskList.TaskListRowChanged += new TaskListRowChangeEventHandler(this.TaskList_TaskListRowChanged);
            _taskulon.TasksDB.TaskList.TaskListRowDeleting += new TaskListRowChangeEventHandler(this.TaskList_TaskListRowDeleting);
            contextMenu_Complete.Click += new EventHandler(this.contextMenu_Complete_Click);
            contextMenu_Private.Click += new EventHandler(this.contextMenu_Private_Click);

            
            treeViewEX1.AfterCollapse += new TreeViewEventHandler(this.treeViewEX1_AfterCollapse);
            treeViewEX1.AfterExpand += new TreeViewEventHandler(this.treeViewEX1_AfterExpand);

            contextMenu_DELETE.Click += new EventHandler(this.contextMenu_DELETE_Click);
            contextMenu_MoveUP.Click += new EventHandler(this.contextMenu_MoveUP_Click);
            contextMenu_MoveDOWN.Click += new EventHandler(this.contextMenu_MoveDOWN_Click);
            contextMenu_MoveROOT.Click += new EventHandler(this.contextMenu_MoveROOT_Click);

            contextMenu_SortPriority.Click +=  new EventHandler(contextMenu_SortPriority_Click);

            // Drag-and-drop moves a task under another task, or to the root when dropped on empty
            // space.
            treeViewEX1.DragEnter += new DragEventHandler(this.treeViewEX1_DragEnter);
            treeViewEX1.DragOver += new DragEventHandler(this.treeViewEX1_DragOver);
            treeViewEX1.DragDrop += new DragEventHandler(this.treeViewEX1_DragDrop);
            treeViewEX1.ItemDrag += new ItemDragEventHandler(treeViewEX1_ItemDrag);
        }

        #endregion

        #region DraginDrop
        /// <summary>
        /// Either the left or the right button starts a Move drag of the node; any other button
        /// starts no drag.
        /// </summary>
        void treeViewEX1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (Control.MouseButtons == MouseButtons.Left)
                this.DoDragDrop(e.Item, DragDropEffects.Move);
            else if (Control.MouseButtons == MouseButtons.Right)
                this.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        /// <summary>
        /// The drop target is the tree's SelectedNode, which DragOver keeps set to the node under
        /// the pointer. Only the dragged row's parent is changed here; PForm_taskListRowChanged
        /// then moves the node and renumbers both sets of siblings.
        /// </summary>
        private void treeViewEX1_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(PForm.NodeObjectName, true))
                {
                    TreeViewEX treeView = (TreeViewEX)sender;
                    if (this.treeViewEX1 == treeView)
                    {

                        TreeNode dragNode = (TreeNode)e.Data.GetData(PForm.NodeObjectName);
                        TreeNode dropNode = treeView.SelectedNode;
                        // Dropping a node on itself does nothing. TargetIsChild starts from the
                        // target's parent, so it cannot catch this case.
                        if (dragNode == dropNode)
                            return;
                        // Dropping onto one of the dragged node's own descendants is ignored,
                        // because that would make the task its own ancestor.
                        if (dropNode != null)
                            if (TargetIsChild(dropNode, dragNode))
                                return;

                        TaskListRow dr = (TaskListRow)dragNode.Tag;
                        TaskListRow destDR; 
                        // A null drop node means the pointer was over empty space, and the task
                        // becomes a root task.
                        if (dropNode == null)
                        {
                            destDR = null;
                            dr.SetParentNodeIDNull();
                        }
                        else
                        {
                            destDR = (TaskListRow)dropNode.Tag;
                            dr.SetParentRow(destDR);
                        }
                    } 
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks from target's parent up to the root and returns true when drop is met on the way.
        /// Example: for A &gt; B &gt; C with target C and drop A, the walk visits B, then A, and
        /// returns true.
        /// </summary>
        private bool TargetIsChild(TreeNode target, TreeNode drop)
        {
            for (TreeNode currentNode = target.Parent; currentNode != null; currentNode = currentNode.Parent)
            {
                if (currentNode == drop)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tracks the node under the pointer as the selection, so DragDrop can read it. The
        /// selection is made with RIGHT, so hovering opens no detail window.
        /// </summary>
        private void treeViewEX1_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(PForm.NodeObjectName, true))
                {
                    TreeViewEX treeView = (TreeViewEX)sender;
                    if (this.treeViewEX1 == treeView)
                    {
                        // DragEventArgs gives screen coordinates, while GetNodeAt needs
                        // tree-client ones.
                        Point myPoint = treeView.PointToClient(new Point(e.X, e.Y));
                        TreeNode nd = treeView.GetNodeAt(myPoint);
                        // The selection is assigned only when the hovered node changes, not on
                        // every DragOver event.
                        if (treeView.SelectedNode != nd)
                        {
                            _selectByMouse = SelectByMouse.RIGHT;
                            treeView.SelectedNode = nd;
                        }

                        TreeNode dragNode = (TreeNode)e.Data.GetData(PForm.NodeObjectName);
                        // Hovering over the dragged node or any of its descendants refuses the
                        // drop, on every drag-over event.
                        while (nd != null)
                        {
                            if (nd == dragNode)
                            {
                                e.Effect = DragDropEffects.None;
                                return;
                            }
                            else
                                nd = nd.Parent;
                        }
                        // Move is also allowed over empty space, where nd is null; DragDrop treats
                        // that drop as a move to the root.
                        e.Effect = DragDropEffects.Move;
                    }
                }
            } 
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a dragged TreeNode is accepted; any other data shows the no-drop cursor.
        /// </summary>
        private void treeViewEX1_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(PForm.NodeObjectName, true))
                    e.Effect = DragDropEffects.Move;
                else
                    e.Effect = DragDropEffects.None;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Positioning

        /// <summary>
        /// Selects the node at the given point, or clears the selection when there is none.
        /// MouseDown passes its MouseEventArgs coordinates, and GetNodeAt is given the point as
        /// passed. Any exception is swallowed, leaving whatever selection was already made.
        /// </summary>
        public void SetSelectedNodeByPosition(TreeViewEX tv, int mouseX, int mouseY)
        {
            TreeNode TN = null;
            try
            {
                //Set new TreeNode obect to the selected node object
                Point p = new Point(mouseX, mouseY);
                tv.PointToClient(p);
                TN = tv.GetNodeAt(p);

                tv.SelectedNode = TN;

                if (TN == null)
                    return;
                if (!TN.Bounds.Contains(p))
                    return;
            }
            catch { }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Stores the user's expansion in the row so Load can restore it. It is skipped while
        /// _isLoading, which Load and the row-changed handler set while they expand nodes from
        /// code.
        /// </summary>
        private void treeViewEX1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (!_isLoading)
                ((TaskListRow)e.Node.Tag).Expanded = true;
        }

        /// <summary>
        /// Counterpart of AfterExpand, storing Expanded = false under the same _isLoading rule.
        /// </summary>
        private void treeViewEX1_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Mono also collapses a node that is being removed, after its task was deleted.
            if(!_isLoading && ((TaskListRow)e.Node.Tag).RowState != DataRowState.Deleted)
                ((TaskListRow)e.Node.Tag).Expanded = false;
        }

        /// <summary>
        /// Opens a detail window only for selections made with a left click. Drags, right clicks
        /// and menu moves set RIGHT before selecting.
        /// </summary>
        private void treeViewEX1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null && e.Node.Tag != null && _selectByMouse == SelectByMouse.LEFT) {
                _taskulon.NewDetailWindow((TaskListRow)e.Node.Tag,true);
            }
        }

        /// <summary>
        /// Sets _selectByMouse before selecting, so AfterSelect knows which button caused the
        /// selection.
        /// </summary>
        private void treeViewEX1_MouseDown(object sender, MouseEventArgs e)
        {
            // Clearing first means that clicking the node that is already selected still changes
            // the selection. AfterSelect then runs again and a left click reopens the detail
            // window.
            treeViewEX1.SelectedNode = null;
            treeViewEX1.Focus();

            // If if the right mouse button was clicked.
            if (e.Button == MouseButtons.Right)
            {
                _selectByMouse = SelectByMouse.RIGHT;
                // Select the node that is at the location clicked.
                this.SetSelectedNodeByPosition(treeViewEX1, e.X, e.Y);
                // If the node isn't slected then exit the function;
                if (treeViewEX1.SelectedNode == null)
                {
                    // A right click on empty space closes the detail windows, and the menu that
                    // pops up then offers only New Task and Sort.
                    _taskulon.KillDetailWindows();
                    return;
                }
            }
            else
            {
                _selectByMouse = SelectByMouse.LEFT;
                // A left click on a node selects it here, so AfterSelect sees LEFT and opens the
                // detail window; Mono's tree has already selected it before this event. A click
                // on empty space clears the selection and closes the detail windows.
                TreeNode nd = treeViewEX1.GetNodeAt(e.X, e.Y);
                if (nd != null) {
                    treeViewEX1.SelectedNode = nd;
                }
                if (nd == null) {
                    treeViewEX1.SelectedNode = null;
                    _taskulon.KillDetailWindows();
                }
            }
        }

        /// <summary>
        /// Shows only the commands that fit the selected node. With no selection, only New Task and
        /// Sort remain. Example: for the first of several root nodes, Move Up is hidden (no
        /// PrevNode), Move to Root is hidden (no Parent) and Move Down is shown.
        /// </summary>
        private void contextMenu_Popup(object sender, EventArgs e)
        {
            TreeNode tn = treeViewEX1.SelectedNode;
            if (tn == null)
            {
                contextMenu_Child.Enabled = false;
                contextMenu_Child.Visible = false;

                contextMenu_Complete.Enabled = false;
                contextMenu_Complete.Visible = false;

                contextMenu_Private.Enabled = false;
                contextMenu_Private.Visible = false;

                contextMenu_MoveUP.Enabled = false;
                contextMenu_MoveUP.Visible = false;

                contextMenu_MoveDOWN.Enabled = false;
                contextMenu_MoveDOWN.Visible = false;

                contextMenu_MoveROOT.Enabled = false;
                contextMenu_MoveROOT.Visible = false;

                contextMenu_DELETE.Enabled = false;
                contextMenu_DELETE.Visible = false;
            }
            else
            {
                contextMenu_Child.Enabled = true;
                contextMenu_Child.Visible = true;

                contextMenu_Complete.Enabled = true;
                contextMenu_Complete.Visible = true;

                contextMenu_Private.Enabled = true;
                contextMenu_Private.Visible = true;

                contextMenu_DELETE.Enabled = true;
                contextMenu_DELETE.Visible = true;

                // The labels name what a click will do, so they read the row's current Private and
                // Checked flags.
                TaskListRow dr = (TaskListRow)tn.Tag;
                if (dr.Private)
                    contextMenu_Private.Text = "Mark as Public";
                else
                    contextMenu_Private.Text = "Mark As Private";
                if (dr.Checked)
                    contextMenu_Complete.Text = "Mark As InComplete";
                else
                    contextMenu_Complete.Text = "Mark As Complete";

                if (tn.Parent == null)
                {
                    contextMenu_MoveROOT.Enabled = false;
                    contextMenu_MoveROOT.Visible = false;
                }
                else
                {
                    contextMenu_MoveROOT.Enabled = true;
                    contextMenu_MoveROOT.Visible = true;
                }
                if (tn.PrevNode == null)
                {
                    contextMenu_MoveUP.Enabled = false;
                    contextMenu_MoveUP.Visible = false;
                }
                else
                {
                    contextMenu_MoveUP.Enabled = true;
                    contextMenu_MoveUP.Visible = true;
                }
                if (tn.NextNode == null)
                {
                    contextMenu_MoveDOWN.Enabled = false;
                    contextMenu_MoveDOWN.Visible = false;
                }
                else
                {
                    contextMenu_MoveDOWN.Enabled = true;
                    contextMenu_MoveDOWN.Visible = true;
                }
            }

            // Each separator is shown only when a command in the group below it is enabled. This
            // relies on each command's Enabled flag, which is set together with Visible above.
            if (!contextMenu_MoveUP.Enabled && !contextMenu_MoveDOWN.Enabled && !contextMenu_MoveROOT.Enabled)
                contextMenu_SepMove.Visible = false;
            else
                contextMenu_SepMove.Visible = true;

            if (!contextMenu_DELETE.Enabled)
                contextMenu_SepDelete.Visible = false;
            else
                contextMenu_SepDelete.Visible = true;

            if (!contextMenu_Complete.Enabled && !contextMenu_Private.Enabled)
                contextMenu_SepComplete.Visible = false;
            else
                contextMenu_SepComplete.Visible = true;
        }

        /// <summary>
        /// Swaps the SortOrder values of the selected row and the row of its previous sibling,
        /// using their tree indexes. Example: selected at index 3 and previous at 2 gives the
        /// selected row 2 and the other row 3. No nodes are moved here; PForm_taskListRowChanged
        /// reinserts a node when its Index differs from its row's SortOrder. Popup hides this
        /// command when there is no PrevNode.
        /// </summary>
        private void contextMenu_MoveUP_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    TreeNode selectNode = treeViewEX1.SelectedNode;
                    TreeNode prevNode = selectNode.PrevNode;
                    int selectIndex = selectNode.Index;
                    int prevIndex = prevNode.Index;
                    ((TaskListRow)selectNode.Tag).SortOrder = prevIndex;
                    ((TaskListRow)prevNode.Tag).SortOrder = selectIndex;

                    // Reselects the moved node with RIGHT so keeping it selected opens no detail
                    // window.
                    _selectByMouse = SelectByMouse.RIGHT;
                    treeViewEX1.SelectedNode = selectNode;

                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Same swap with the next sibling. Example: selected at index 1 and next at 2 gives the
        /// selected row 2 and the other row 1.
        /// </summary>
        private void contextMenu_MoveDOWN_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    TreeNode selectNode = treeViewEX1.SelectedNode;
                    TreeNode nextNode = selectNode.NextNode;
                    int selectIndex = selectNode.Index;
                    int nextIndex = nextNode.Index;
                    ((TaskListRow)selectNode.Tag).SortOrder = nextIndex;
                    ((TaskListRow)nextNode.Tag).SortOrder = selectIndex;
                    
                    _selectByMouse = SelectByMouse.RIGHT;
                    treeViewEX1.SelectedNode = selectNode;
                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Only clears the row's parent. The row-changed handler then moves the node to the roots
        /// at min(SortOrder, root count) and renumbers its old and new siblings.
        /// </summary>
        private void contextMenu_MoveROOT_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();

            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    TaskListRow dr = (TaskListRow)treeViewEX1.SelectedNode.Tag;
                    dr.SetParentNodeIDNull();
                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Finds the priority for the new task. The loop keeps the last row that matches
        /// Default=True, so d stays null when none matches.
        /// </summary>
        private void contextMenu_New_Click(object sender, EventArgs e)
        {
            PriorityRow d = null;
            System.Collections.IEnumerator rc = _taskulon.TasksDB.Priority.Select("Default=True").GetEnumerator();
            while (rc.MoveNext()) {
                d = (PriorityRow)rc.Current;
            }

            try
            {
                treeViewEX1.BeginUpdate();
                // Passing the current root count as SortOrder appends the new task after the
                // existing root tasks. The node itself is added by the row-added event.
                // The clock is read once: a DueDate equal to CreatedOn means no due date, and
                // under Mono two readings differ.
                DateTime now = DateTime.Now;
                // Any exception from the add is swallowed, and the finally block still ends the
                // tree update.
                _taskulon.TasksDB.TaskList.AddTaskListRow(
                    Guid.NewGuid().ToString(),
                    treeViewEX1.Nodes.Count,
                    now,
                    "New Task",
                    "",
                    d,
                    now,
                    false,
                    false,
                    false,
                    (int)Taskulon.Database.Types.WorkStatus.STOPPED,
                    0,
                    false);
            }
            catch(Exception) {
            }
            finally
            {
                treeViewEX1.EndUpdate();
            }
        }

        /// <summary>
        /// Adds a task under the selected one. Passing the parent's current child count as
        /// SortOrder places the new task after its existing children. Example: a parent with 2
        /// children gives the new child SortOrder 2.
        /// </summary>
        private void contextMenu_Child_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                PriorityRow d = null;
                System.Collections.IEnumerator rc = _taskulon.TasksDB.Priority.Select("Default=True").GetEnumerator();
                while (rc.MoveNext()) {
                    d = (PriorityRow)rc.Current;
                }

                try
                {
                    DateTime now = DateTime.Now;
                    _taskulon.TasksDB.TaskList.AddTaskListRow(
                        Guid.NewGuid().ToString(),
                        (TaskListRow)treeViewEX1.SelectedNode.Tag,
                        treeViewEX1.SelectedNode.Nodes.Count,
                        now,
                        "New Task",
                        "",
                        d,
                        now,
                        false,
                        false,
                        false,
                        (int)Taskulon.Database.Types.WorkStatus.STOPPED,
                        0,
                        false);
                    // Expands the parent so the new child shows once the row-added handler puts
                    // its node in.
                    treeViewEX1.SelectedNode.Expand();
                    // Mono expands a node with no child nodes yet without raising AfterExpand.
                    ((TaskListRow)treeViewEX1.SelectedNode.Tag).Expanded = true;
                }
                catch { }
            }

            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Flips the row's Checked flag. The node's check box is updated by the row-changed handler
        /// when that change needs no reorder.
        /// </summary>
        private void contextMenu_Complete_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    ((TaskListRow)treeViewEX1.SelectedNode.Tag).Checked = !((TaskListRow)treeViewEX1.SelectedNode.Tag).Checked;
                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Unlike the other commands, this one removes the node itself as well as deleting the row.
        /// </summary>
        private void contextMenu_DELETE_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    TaskListRow dr = (TaskListRow)treeViewEX1.SelectedNode.Tag;
                    // The sibling collection is taken before Remove, because the removed node no
                    // longer has the Parent needed to find it.
                    TreeNodeCollection siblings = treeViewEX1.SelectedNode.Parent != null ? treeViewEX1.SelectedNode.Parent.Nodes : treeViewEX1.Nodes;
                    dr.Delete();
                    treeViewEX1.SelectedNode.Remove();
                    // Closes the gap left in SortOrder. Example: with siblings 0 to 3 and index 1
                    // deleted, the rows that were 2 and 3 become 1 and 2. A queued Delete
                    // notification for this row later finds no node in NodeOfRow and changes
                    // nothing.
                    RenumberSiblings(siblings);
                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Flips the row's Private flag. The node label is rebuilt by GenerateNodeLabel when the
        /// row-changed handler runs for this row.
        /// </summary>
        private void contextMenu_Private_Click(object sender, EventArgs e)
        {
            treeViewEX1.BeginUpdate();
            if (treeViewEX1.SelectedNode != null)
            {
                try
                {
                    ((TaskListRow)treeViewEX1.SelectedNode.Tag).Private = !((TaskListRow)treeViewEX1.SelectedNode.Tag).Private;
                }
                catch { }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// The trailing ", " lets SortDatabase append SortOrder as a tiebreak, giving "Title ASC,
        /// SortOrder ASC".
        /// </summary>
        private void contextMenu_SortAlpha_Click(object sender, EventArgs e)
        {
            SortDatabase("Title ASC, ");
        }
        
        /// <summary>
        /// Gives "Priority ASC, SortOrder ASC", so tasks of equal priority keep their current
        /// relative order.
        /// </summary>
        private void contextMenu_SortPriority_Click(object sender, EventArgs e)
        {
            SortDatabase("Priority ASC, ");
        }

        /// <summary>
        /// Renumbers the root rows 0, 1, 2 and so on in the requested order, and each root's
        /// subtree with SortChildren. DataTable.Select returns an array, so writing SortOrder
        /// during the loop does not change the order being walked. The tree follows the new
        /// SortOrder values through the row-changed handler.
        /// </summary>
        private void SortDatabase(string order)
        {
            System.Collections.IEnumerator rc = _taskulon.TasksDB.TaskList.Select("ParentNodeID Is Null", String.Format("{0} SortOrder ASC", order)).GetEnumerator();
            int sortOrderCount = 0;
            while (rc.MoveNext()) {
                TaskListRow pRow = (TaskListRow)rc.Current;
                pRow.SortOrder = sortOrderCount;
                SortChildren(pRow, order);
                sortOrderCount++;
            }
        }
        
        private void SortChildren(TaskListRow myPRow, string order)
        {
            // Doubles single quotes so the NodeID stays a single filter literal. Example: a NodeID
            // of O'x becomes 'O''x'.
            System.Collections.IEnumerator rc = _taskulon.TasksDB.TaskList.Select(String.Format("ParentNodeID='{0}'", myPRow.NodeID.Replace("'", "''")), String.Format("{0} SortOrder ASC", order)).GetEnumerator();
            int sortOrderCount = 0;
            while (rc.MoveNext()) {
                TaskListRow cRow = (TaskListRow)rc.Current;
                cRow.SortOrder = sortOrderCount;
                SortChildren(cRow, order);
                sortOrderCount++;
            }
        }

        /// <summary>
        /// Both table events are queued to the same form event with BeginInvoke. The handler runs
        /// later on the tree's thread and tells deletions apart by e.Action.
        /// </summary>
        private void TaskList_TaskListRowDeleting(object sender, TaskListRowChangeEvent e)
        {
            treeViewEX1.BeginInvoke(this.taskListRowChanged, sender, e);
        }

        /// <summary>
        /// BeginInvoke returns without waiting, so by the time the handler runs the row may have
        /// changed again or been removed.
        /// </summary>
        private void TaskList_TaskListRowChanged(object sender, TaskListRowChangeEvent e)
        {
            treeViewEX1.BeginInvoke(this.taskListRowChanged, sender, e);
        }

        #endregion

        #region TaskList Event Handlers
        /// <summary>
        /// Records which mouse button caused the current selection; see _selectByMouse.
        /// </summary>
        private enum SelectByMouse { LEFT, RIGHT };
        public delegate void TaskListRowChangedEventHandler(object sender, TaskListRowChangeEvent e);
        public event TaskListRowChangedEventHandler taskListRowChanged;

        /// <summary>
        /// Brings the tree in line with one row change. An added root row becomes a new last root
        /// node. An added child row goes under the first node found whose Name is its ParentNodeID;
        /// if no such node exists, nothing is added. A deleted row's node is found by its Tag and
        /// removed. For any other action, the node found by NodeID is reparented if needed,
        /// reinserted at SortOrder, re-expanded and relabelled.
        /// </summary>
        [System.Runtime.Remoting.Messaging.OneWay]
        private void PForm_taskListRowChanged(object sender, TaskListRowChangeEvent e)
        {
            treeViewEX1.BeginUpdate();

            // If we added something to the DB...
            if (e.Action == DataRowAction.Add)
            {
                TaskListRow dr = e.Row;
                // If it was added as a parent node then add it to the treeview.
                if (dr.IsNull("ParentNodeID"))
                {
                    // Nodes.Add(key, text) sets the node's Name to the NodeID, which the Find
                    // calls below search for.
                    TreeNode n = treeViewEX1.Nodes.Add(dr.NodeID, dr.Title);
                    n.Tag = dr;
                    treeViewEX1.GenerateNodeLabel(n);
                }
                else
                {
                    // searchAllChildren = true finds the parent at any depth.
                    System.Collections.IEnumerator rc = treeViewEX1.Nodes.Find(e.Row.ParentNodeID, true).GetEnumerator();
                    while (rc.MoveNext()) {
                        TreeNode pn = rc.Current as TreeNode;
                        if (pn == null)
                            break;

                        TreeNode n = pn.Nodes.Add(dr.NodeID, dr.Title);
                        n.Tag = dr;
                        treeViewEX1.GenerateNodeLabel(n);
                        break;
                    }
                }
            }
            // We may be deleting something...
            else if (e.Action == DataRowAction.Delete)
            {
                try
                {
                    // The row is deleted by now and its NodeID can no longer be read, so its node
                    // is found by the row it holds.
                    TreeNode n = NodeOfRow(treeViewEX1.Nodes, e.Row);
                    if (n != null)
                        n.Remove();
                }
                catch(Exception)
                {
                    //Actually do nothing because the DB will keep changing and
                    //various commits will trigger changes to be tested before
                    //they are really there, no need to waste time complaining
                    //that we are checking for stuff before its in the DB.
                }
            }
            // Maybe something needs to change place... A deleted row's Commit (on Save) comes
            // when the row is no longer in the table, and gets nothing done here.
            else if (e.Row.RowState != DataRowState.Detached)
            {
                // Tag is refreshed so the node holds the row instance the event reported.
                System.Collections.IEnumerator rc = treeViewEX1.Nodes.Find(e.Row.NodeID, true).GetEnumerator();
                while (rc.MoveNext()) {
                    TreeNode n = rc.Current as TreeNode;
                    n.Tag = e.Row;
                    // Mono collapses a node that is removed and put back (.NET keeps it expanded),
                    // so the moves below leave Expanded alone and the node follows its row after.
                    _isLoading = true;
                    TreeNodeCollection oldSiblings = null;
                    // True when the node's parent no longer matches the row. This covers a node
                    // under a parent whose row is now a root, a node under a different parent than
                    // ParentNodeID names, and a root node whose row now has a parent.
                    if 
                    (
                        (n.Parent != null) && 
                        (e.Row.IsNull("ParentNodeID") || e.Row.ParentNodeID != n.Parent.Name) ||
                        (n.Parent == null) && !e.Row.IsNull("ParentNodeID")
                    )
                    {
                        // The old sibling collection is kept for renumbering after the node has
                        // left it.
                        oldSiblings = n.Parent != null ? n.Parent.Nodes : treeViewEX1.Nodes;
                        if (n.Parent != null)
                            n.Parent.Nodes.Remove(n);
                        else
                            treeViewEX1.Nodes.Remove(n);

                        if (e.Row.IsNull("ParentNodeID"))
                        {
                            treeViewEX1.Nodes.Add(n);
                        }
                        else
                        {
                            System.Collections.IEnumerator rc2 = treeViewEX1.Nodes.Find(e.Row.ParentNodeID, true).GetEnumerator();
                            while (rc2.MoveNext()) 
                            {
                                ((TreeNode)rc2.Current).Nodes.Add(n);
                                break;
                            }
                        }
                        // Expands the node's ancestors and scrolls so that the moved node is on
                        // screen.
                        n.EnsureVisible();
                    }
                    // Reinserts the node at its row's SortOrder, capped at the sibling count.
                    // Example: among 3 siblings, a node at index 2 with SortOrder 0 is removed and
                    // inserted at min(0, 2) = 0. The check box is synced only when no reorder was
                    // needed.
                    if (n.Index != e.Row.SortOrder)
                    {
                        TreeNodeCollection tnc = null;
                        if (n.Parent != null)
                            tnc = n.Parent.Nodes;
                        else
                            tnc = treeViewEX1.Nodes;
                        tnc.Remove(n);
                        // Past the end, .NET's Insert appends; Mono's loses the node.
                        tnc.Insert(Math.Min(e.Row.SortOrder, tnc.Count), n);
                    }
                    else if (e.Row.Checked != n.Checked)
                        n.Checked = e.Row.Checked;
                    // Expanded is reapplied from the row after the move, because the moves may
                    // have collapsed the node.
                    if (e.Row.Expanded)
                        n.Expand();
                    _isLoading = false;
                    // The siblings the task left and those it joined take their indexes as SortOrder.
                    if (oldSiblings != null)
                    {
                        // After a reparent, both sibling sets get their indexes as SortOrder.
                        // Example: a node leaving index 1 of three children leaves two that are
                        // renumbered 0 and 1. A later pass for these rows finds Index equal to
                        // SortOrder and leaves them in place.
                        RenumberSiblings(oldSiblings);
                        RenumberSiblings(n.Parent != null ? n.Parent.Nodes : treeViewEX1.Nodes);
                    }
                    
                    treeViewEX1.GenerateNodeLabel(n);
                    // Only the first node with this NodeID is updated.
                    break;
                }
            }
            treeViewEX1.EndUpdate();
        }

        /// <summary>
        /// Builds the tree only on the first Load. Root rows come in SortOrder, and each subtree is
        /// built with AddChildren before its root is expanded. _isLoading stays true so that these
        /// expansions are not written back to the rows.
        /// </summary>
        private void PForm_Load(object sender, System.EventArgs e)
        {
            _isLoading = true;
            treeViewEX1.BeginUpdate();
            /* 
             * Check to see if we have been activated
             * once already if we have then don't bother
             * doing anything.
             */
            if (!_hasBeenActivated)
            {
                _hasBeenActivated = true;

                System.Collections.IEnumerator rc = _taskulon.TasksDB.TaskList.Select("ParentNodeID is null", "SortOrder ASC").GetEnumerator();
                while (rc.MoveNext()) {
                    TaskListRow dr = (TaskListRow)rc.Current;
                    TreeNode n = treeViewEX1.Nodes.Add(dr.NodeID, dr.Title);
                    n.Tag = dr;
                    treeViewEX1.GenerateNodeLabel(n);
                    this.AddChildren(n, dr);
                    if(dr.Expanded) {
                        n.Expand();
                    }
                    n.Checked = dr.Checked;
                }
            }
            treeViewEX1.EndUpdate();

            _isLoading = false;
        }

        /// <summary>
        /// Set on the first Load, so later Loads leave the tree as it is.
        /// </summary>
        private bool _hasBeenActivated = false;
        /// <summary>
        /// While true, AfterExpand and AfterCollapse do not write Expanded to rows, and expansion
        /// done by code is not stored.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// The node among nodes and their children whose Tag is row, or null.
        /// </summary>
        private TreeNode NodeOfRow(TreeNodeCollection nodes, TaskListRow row)
        {
            // Depth-first and by reference, checking each node before its children. It returns the
            // first match.
            foreach (TreeNode n in nodes)
            {
                TreeNode found = n.Tag == row ? n : NodeOfRow(n.Nodes, row);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Sets each sibling's SortOrder to its node's index, the match the row-changed handler
        /// relies on.
        /// </summary>
        private void RenumberSiblings(TreeNodeCollection siblings)
        {
            // Writes only rows whose SortOrder differs, so rows already in place are left
            // untouched.
            foreach (TreeNode s in siblings)
                if (((TaskListRow)s.Tag).SortOrder != s.Index)
                    ((TaskListRow)s.Tag).SortOrder = s.Index;
        }

        /// <summary>
        /// Recursively adds the child rows of parentRow in SortOrder, depth first. It quotes the
        /// NodeID the same way as SortChildren, and restores each child's Expanded and Checked
        /// state once its own subtree exists.
        /// </summary>
        private void AddChildren(TreeNode n, TaskListRow parentRow)
        {
            _hasBeenActivated = true;
            System.Collections.IEnumerator rc = _taskulon.TasksDB.TaskList.Select(String.Format("ParentNodeID='{0}'", parentRow.NodeID.Replace("'", "''")), "SortOrder ASC").GetEnumerator();
            while (rc.MoveNext()) {
                TaskListRow dr = (TaskListRow)rc.Current;
                TreeNode cn = n.Nodes.Add(dr.NodeID, dr.Title);
                cn.Tag = dr;
                treeViewEX1.GenerateNodeLabel(cn);
                this.AddChildren(cn, dr);
                if(dr.Expanded) {
                    cn.Expand();
                }
                cn.Checked = dr.Checked;
            }
        }
        #endregion
    }
}
