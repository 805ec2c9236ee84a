/*
 * Shows one task row as a borderless popup that slides out sideways from a host window, lets the
 * user edit the row's fields in place, and records start, pause, stop and note entries in the
 * task's history. A caller sets DBRow, then calls ShowOverTime with the host window handle. That
 * fills the controls from the row, wires the edit handlers, places the form beside the host and
 * starts a timer whose ticks widen the form step by step. The edit handlers write changes straight
 * back into the row. HideOverTime, which closing the form also triggers, makes the same timer
 * narrow the form until Hide hides and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Taskulon.Database;
using TaskListRow = Taskulon.Database.Tasks.TaskListRow;
using Taskulon.PluginInterface;
using Taskulon5000.Properties;

using RalneTor.SimpleForm;
using RalneTor.Common;
using RECT = RalneTor.Common.RECT;
using POINT = RalneTor.Common.POINT;


namespace Taskulon5000
{
    public partial class WhiteForm : RalneTor.SimpleForm.Form
    {

        #region vars
        /// <summary>
        /// Lifecycle of the slide animation: ShowOverTime moves hidden to appearing, the last
        /// growing tick moves appearing to visible, HideOverTime moves appearing or visible to
        /// disappearing, and Hide returns to hidden.
        /// </summary>
        public enum WhiteFormStates
        {
            hidden,
            appearing,
            visible,
            disappearing
        }
        /// <summary>
        /// Starts as hidden, the enum's first value, so the first ShowOverTime takes the animated
        /// path.
        /// </summary>
        protected WhiteFormStates _formState;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the tick handler can resize the
        /// form directly. While the state is hidden, no case in the handler matches, so ticks do
        /// nothing.
        /// </summary>
        protected System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Requested animation length passed to ShowOverTime or HideOverTime, used to derive the
        /// two values below.
        /// </summary>
        protected int nTimeToShow = 10;
        /// <summary>
        /// Becomes the timer interval in milliseconds between animation steps.
        /// </summary>
        protected int nShowEvents = 10;
        /// <summary>
        /// Pixels added to or removed from Width on each animation step.
        /// </summary>
        protected int nIncrementShow = 10;
        /// <summary>
        /// Target size of a fully shown form, read once in the constructor after
        /// InitializeComponent.
        /// </summary>
        protected int _fullHeight;
        protected int _fullWidth;
        protected int _origMinWidth;
        /// <summary>
        /// Width requested by the previous shrinking step. The int.MaxValue start means the first
        /// disappearing tick never takes the early-hide branch.
        /// </summary>
        protected int _askedWidth = int.MaxValue;
        /// <summary>
        /// Handle of the window the popup is placed against. It stays zero until ShowOverTime
        /// stores it, and the closing handler passes it back to HideOverTime.
        /// </summary>
        protected IntPtr taskulonHwnd;
        /// <summary>
        /// The task row shown and edited. It must be set before ShowOverTime, because PopulateForm
        /// reads it without a null check.
        /// </summary>
        protected TaskListRow _dbRow;
        private Boolean _stealFocus;
        #endregion
        #region WhiteForm
        /// <summary>
        /// Builds the designer controls, then switches to a borderless, double-buffered look with
        /// padding that matches panel1's designer location of (5, 20).
        /// </summary>
        public WhiteForm()
        {
            InitializeComponent();            
            this.Padding = new Padding(5, 20, 5, 5);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;

            // The animation handler is attached once here. ShowOverTime and HideOverTime only
            // change the interval and restart the timer.
            _timer.Enabled = true;
            _timer.Tick += new System.EventHandler(_timer_Tick);


            // Captures the designed size as the animation target before ShowOverTime lowers the
            // minimum width to zero.
            _fullHeight = Height;
            _fullWidth = Width;
            this.MinSizeEX = this.MinimumSize;
            _origMinWidth = this.MinimumSize.Width;
            taskulonHwnd = IntPtr.Zero;
            ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(WhiteForm_FormClosing);
            this.toolStripButton_Start.Click += new System.EventHandler(toolStripButton_Start_Click);
            this.toolStripButton_Pause.Click += new System.EventHandler(toolStripButton_Pause_Click);
            this.toolStripButton_Stop.Click += new System.EventHandler(toolStripButton_Stop_Click);
            this.toolStripButton_Note.Click += new System.EventHandler(toolStripButton_Note_Click);
            this.toolStripButton_History.Click += new System.EventHandler(toolStripButton_History_Click);
        }



        #endregion
        #region virtuals

        public virtual WhiteFormStates FormState
        {
            get { return _formState; }
        }
        public virtual TaskListRow DBRow
        {
            get
            {
                return _dbRow;
            }
            set
            {
                _dbRow = value;
            }
        }
        /// <summary>
        /// Checked when a slide-in finishes. If true, the form takes focus at that point, because
        /// it is first shown without activation.
        /// </summary>
        public virtual Boolean StealFocus
        {
            get { return _stealFocus; }
            set { _stealFocus = value; }
        }
        #endregion
        #region show/hide
        /// <summary>
        /// Precondition: DBRow is set. The row is loaded before the edit handlers are attached, so
        /// filling the controls does not write the same values back into the row.
        /// </summary>
        public void ShowOverTime(IntPtr Hwnd, int time)
        {
            PopulateForm();
            
            //attach events
            this.textBox_description.TextChanged += new EventHandler(textBox_description_TextChanged);
            this.textBox_taskTitle.TextChanged += new EventHandler(textBox_taskTitle_TextChanged);
            this.textBox_estHours.TextChanged += new EventHandler(textBox_estHours_TextChanged);
            this.textBox_estHours.KeyPress += new KeyPressEventHandler(textBox_estHours_KeyPress);
            this.dateTimePicker_dueDate.ValueChanged += new EventHandler(dateTimePicker_dueDate_ValueChanged);
            this.button_clearDueDate.Click += new EventHandler(button_clearDueDate_Click);
            this.comboBox_priority.SelectedIndexChanged += new EventHandler(comboBox_priority_SelectedIndexChanged);
            // Layout of the content stays suspended while the width animates. The tick that
            // completes the slide-in resumes it.
            this.panel1.SuspendLayout();

            taskulonHwnd = Hwnd;
            // Dropping the minimum width to zero lets the form start at width 0 and grow.
            this.MinimumSize = new System.Drawing.Size(0, this.MinimumSize.Height);
            nTimeToShow = time;
            //get the window rect of the HWND
            RECT _taskulonWindow = new RECT();
            RalneTor.Common.User32.GetWindowRect(taskulonHwnd,ref _taskulonWindow);
            this.Left = _taskulonWindow.left;
            //get the cursor position
            POINT p = new POINT();
            RalneTor.Common.User32.GetCursorPos(ref p);
            //get the screen rect of the workspace for the screen our Taskulon popup is on
            Rectangle sRect = Screen.FromHandle(taskulonHwnd).WorkingArea;
            // Places the form 65 pixels above the cursor, then moves it up in 10-pixel steps until
            // its bottom is at least 20 pixels inside the working area. For example, with the
            // working area bottom at 1040, the cursor at y 1000 and a height of 265, p.y starts at
            // 935 and ends at 755. The downward loop runs last, so on a screen too short for the
            // form, keeping the top 5 pixels inside wins.
            p.y -= 65;
            while (p.y + _fullHeight > sRect.Bottom - 20)
                p.y -= 10;
            while (p.y < sRect.Top + 5)
                p.y += 5;
            _taskulonWindow.top = p.y;
            this.Top = _taskulonWindow.top;
            Rectangle workingArea = Screen.FromHandle(taskulonHwnd).WorkingArea;
            // Docks to whichever screen edge the host window is nearer. A tie counts as RIGHT.
            int dockToLeftDist = Math.Abs(_taskulonWindow.left - workingArea.Left);
            int dockToRightDist = Math.Abs(_taskulonWindow.right - workingArea.Right);
            if (dockToLeftDist < dockToRightDist)
            {
                this.SideOfDock = SizeSide.LEFT;
            }
            else
            {
                this.SideOfDock = SizeSide.RIGHT;
            }
            //calculate these variables to animate the show event
            if (nTimeToShow > 10)
            {
                // Splits the time into num steps of about 10 ms each, capped at _fullHeight steps.
                // For time 75 and a height of 265: num is 7, the interval is 75/7 = 10 ms, and
                // each step is 265/7 = 37 pixels. The step comes from the height but is added to
                // Width, so a 165-wide form grows 0, 37, 74, 111, 148, 185, and the next tick sets
                // the exact size.
                int num = Math.Min(nTimeToShow / 10, _fullHeight);
                nShowEvents = nTimeToShow / num;
                nIncrementShow = _fullHeight / num;
            }
            else
            {
                // For 10 ms or less, the whole width is covered in one 10 ms step.
                nShowEvents = 10;
                nIncrementShow = _fullHeight;
            }

            switch (_formState)
            {

                case WhiteFormStates.hidden:
                    //animate
                    _formState = WhiteFormStates.appearing;
                    // The form starts with zero width at the host edge it docks to: the host's
                    // right edge for LEFT, where it grows rightwards, and the host's left edge for
                    // RIGHT, where the ticks move it leftwards as it grows.
                    if (this.SideOfDock == SizeSide.LEFT)
                    {
                        this.SetBounds(_taskulonWindow.right, _taskulonWindow.top, 0, this._fullHeight);
                    }
                    else
                    {
                        this.SetBounds(_taskulonWindow.left, _taskulonWindow.top, 0, this._fullHeight);
                    }
                    _timer.Interval = nShowEvents;
                    _timer.Start();
                    // Shown without activation so the current window keeps focus. StealFocus
                    // decides whether focus moves once the slide finishes.
                    RalneTor.Common.User32.ShowWindow(this.Handle, (int)RalneTor.Common.WindowState.SW_SHOWNOACTIVATE);
                    break;
                // A form still appearing only repaints. A visible or disappearing form has no
                // case, so nothing here changes it, although its fields were repopulated and its
                // handlers attached again above.
                case WhiteFormStates.appearing:
                    //hmm already doing it?
                    this.Refresh();
                    break;

            }

        }
        /// <summary>
        /// Uses the same step calculation as ShowOverTime. The handle argument is not read here,
        /// and a form already hidden has no case, so nothing happens for it.
        /// </summary>
        public void HideOverTime(IntPtr Hwnd, int time)
        {
            this.panel1.SuspendLayout();
            this.MinimumSize = new System.Drawing.Size(0, this.MinimumSize.Height);

            nTimeToShow = time;
            int num;
            if (this.nTimeToShow > 10)
            {
                num = Math.Min(this.nTimeToShow / 10, this._fullHeight);
                this.nShowEvents = this.nTimeToShow / num;
                this.nIncrementShow = this._fullHeight / num;
            }
            else
            {
                this.nShowEvents = 10;
                this.nIncrementShow = this._fullHeight;
            }
            // A visible form starts the slide-out, and so does one still sliding in, which turns
            // back from where it is.
            switch (_formState)
            {
                case WhiteFormStates.appearing:
                case WhiteFormStates.visible:
                    this._formState = WhiteFormStates.disappearing;
                    _timer.Interval = nShowEvents;
                    _timer.Start();
                    break;

                case WhiteFormStates.disappearing:
                    this.Refresh();
                    break;
            }
        }
        /// <summary>
        /// Declared with new rather than override, so a call made through a base Form reference
        /// reaches the base Hide without the disposal below. The form is disposed even if it was
        /// already hidden, so it cannot be shown again.
        /// </summary>
        public new void Hide()
        {
            if (_formState != WhiteFormStates.hidden)
            {
                _timer.Stop();
                _formState = WhiteFormStates.hidden;
                base.Hide();
            }
            this.Dispose();
        }
        private void _timer_Tick(object sender, EventArgs e)
        {
            switch (this._formState)
            {
                case WhiteFormStates.appearing:
                    // LEFT keeps Left fixed and grows to the right. RIGHT moves Left by the same
                    // step it adds to Width, so the right edge stays against the host.
                    if ((this.Width < this._fullWidth) && (this.SideOfDock == SizeSide.LEFT))
                    {
                        this.SetBounds(this.Left, this.Top, this.Width + this.nIncrementShow, this.Height);
                    }
                    else if (this.Width < this._fullWidth)
                    {
                        this.SetBounds(this.Left - this.nIncrementShow, this.Top,
                            this.Width + this.nIncrementShow, this.Height);
                    }
                    else
                    {
                        // The final step re-reads the host rectangle, so a RIGHT-docked form's
                        // right edge ends exactly on the host's current left edge, even after
                        // overshooting widths.
                        RECT _taskulonWindow = new RECT();
                        RalneTor.Common.User32.GetWindowRect(this.taskulonHwnd, ref _taskulonWindow);
                        //this should cause us to only need to draw once
                        this._timer.Stop();
                        if (this.SideOfDock == SizeSide.RIGHT)
                        {
                            this.SetBounds(_taskulonWindow.left - this._fullWidth, this.Top, this._fullWidth, this._fullHeight);
                        }
                        else
                        {
                            this.SetBounds(this.Left, this.Top, this._fullWidth, this._fullHeight);
                        }
                        this._formState = WhiteFormStates.visible;
                        if (_stealFocus)
                        {
                            this.Focus();
                        }
                        // Pairs with the SuspendLayout in ShowOverTime, so the content is laid out
                        // once at full size.
                        this.panel1.ResumeLayout();
                    }
                    break;
                // Repeats the end of a slide-in for a tick that arrives while visible: optional
                // focus, layout resume, timer stop.
                case WhiteFormStates.visible:
                    if (_stealFocus)
                    {
                        this.Focus();
                    }
                    this.panel1.ResumeLayout();
                    this._timer.Stop();
                    break;
                case WhiteFormStates.disappearing:
                    // Shrinking continues while Width is positive, and the next tick then hides
                    // and disposes the form. Mono keeps a minimum width, so a form found wider
                    // than the last step asked for is hidden too.
                    if (this.Width > _askedWidth)
                    {
                        this.Hide();
                        break;
                    }
                    // Records the width asked for in this step. With a 37-pixel step and a width
                    // of 165, the asks run 128, 91, 54, 17, -20. Once the ask is below zero, any
                    // width of zero or more that the form then reports is larger, so the next tick
                    // hides it.
                    _askedWidth = this.Width - this.nIncrementShow;
                    // LEFT keeps Left fixed, so the form retracts towards the host on its left.
                    // RIGHT moves Left right by the step, so the right edge stays on the host.
                    if ((this.Width > 0) && (this.SideOfDock == SizeSide.LEFT))
                    {
                        this.SetBounds(this.Left, this.Top, this.Width - this.nIncrementShow, this.Height);
                    }
                    else if (this.Width > 0)
                    {
                        this.SetBounds(this.Left + this.nIncrementShow, this.Top,
                            this.Width - this.nIncrementShow, this.Height);
                    }
                    else
                    {
                        this.Hide();
                    }
                    break;
            }
        }
        #endregion
        #region populate
        /// <summary>
        /// Fills the priority list with Title.ID strings from the Priority table of the DataSet
        /// that owns DBRow. The last entry is a sentinel that opens the priority editor when
        /// chosen.
        /// </summary>
        private void PopulatePriorities()
        {
            this.comboBox_priority.Items.Clear();
            System.Collections.IEnumerator myEnumerator = ((Tasks)DBRow.Table.DataSet).Priority.GetEnumerator();
            while (myEnumerator.MoveNext()) 
            {
                Tasks.PriorityRow priorityRow = ((Tasks.PriorityRow)(myEnumerator.Current));
                // The ID after the last dot is what comboBox_priority_SelectedIndexChanged parses
                // back. Because only the last dot counts, a title such as v1.2 with ID 7 gives
                // v1.2.7, which still yields 7.
                this.comboBox_priority.Items.Add(priorityRow.Title + "." + priorityRow.ID.ToString());
            }
            this.comboBox_priority.Items.Add("(Edit Priorities)");
        }
        /// <summary>
        /// Loads every control from the row. It runs from ShowOverTime and again after the priority
        /// editor closes, and each run attaches the Private handler once more.
        /// </summary>
        private void PopulateForm()
        {
            PopulatePriorities();
            this.textBox_taskTitle.Text = _dbRow.Title;
           
            this.textBox_estHours.Text = _dbRow.EstWorkHours.ToString();
            this.dateTimePicker_dueDate.Value = _dbRow.DueDate;

            if(!_dbRow.IsNull("Priority"))
            {
                if (_dbRow.PriorityRow != null)
                {
                    // Selection works by string match, so this must use the same Title.ID format
                    // as PopulatePriorities.
                    this.comboBox_priority.SelectedItem = _dbRow.PriorityRow.Title + "." + _dbRow.PriorityRow.ID.ToString();
                }
            }
            
            this.textBox_description.Text = _dbRow.Description;

            // A due date equal to CreatedOn means no due date. The picker then shows a single
            // space instead of a date, and the clear button writes CreatedOn to mark that state.
            if (DBRow.CreatedOn == this.dateTimePicker_dueDate.Value)
                this.dateTimePicker_dueDate.CustomFormat = " ";
            else
                this.dateTimePicker_dueDate.CustomFormat = "MM/dd/yy HH:mm:ss";

            // Set before the handler is attached, so loading the value does not write it back.
            this.toolStripButton_Private.Checked = _dbRow.Private;
            this.toolStripButton_Private.CheckedChanged += new EventHandler(toolStripButton_Private_CheckedChanged);

            // Status codes match the history entries written by the toolbar. Any other value
            // enables all three buttons.
            switch (_dbRow.CurrentWorkStatus)
            {
                case (int)Types.WorkStatus.STOPPED:
                    this.toolStripButton_Pause.Enabled = false;
                    this.toolStripButton_Stop.Enabled = false;
                    this.toolStripButton_Start.Enabled = true;
                    break;
                case (int)Types.WorkStatus.WORKING:
                    this.toolStripButton_Pause.Enabled = true;
                    this.toolStripButton_Stop.Enabled = true;
                    this.toolStripButton_Start.Enabled = false;
                break;
                case (int)Types.WorkStatus.PAUSED:
                    this.toolStripButton_Pause.Enabled = false;
                this.toolStripButton_Stop.Enabled = true;
                this.toolStripButton_Start.Enabled = true;
                break;
                default:
                    this.toolStripButton_Pause.Enabled = true;
                    this.toolStripButton_Stop.Enabled = true;
                    this.toolStripButton_Start.Enabled = true;
                    break;
            }
        }
        #endregion




        private void comboBox_priority_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The ID is taken from the text after the last dot. Any exception from the parse or
            // from the assignment is swallowed and the row's priority is left as it was.
            String selection = this.comboBox_priority.SelectedItem.ToString();
            if (selection != "" && selection != "(Edit Priorities)")
            {
                try
                {
                    int val = Int32.Parse(selection.Substring(selection.LastIndexOf(".") + 1));
                    DBRow.Priority = val;
                }
                catch
                {
                }
            }
            else if (selection == "(Edit Priorities)")
            {
                // Edits the shared Priority table in a modal dialog, then reloads the whole form
                // so the list reflects added or renamed priorities.
                EditPriorities ep = new EditPriorities(((Tasks)DBRow.Table.DataSet).Priority);
                ep.ShowDialog();
                ep.Dispose();
                this.PopulateForm();
                // Mono keeps the text and selects the item that matches it when the list drops down.
                if (this.comboBox_priority.Text == "(Edit Priorities)")
                    this.comboBox_priority.Text = "";
            }
        }

        private void button_clearDueDate_Click(object sender, EventArgs e)
        {
            // The row is written first. If the picker already holds CreatedOn, ValueChanged does
            // not fire, but the row is still cleared.
            DBRow.DueDate = DBRow.CreatedOn;
            this.dateTimePicker_dueDate.Value = DBRow.CreatedOn;
        }

        private void dateTimePicker_dueDate_ValueChanged(object sender, EventArgs e)
        {
            // Only a real date is written to the row here. A value equal to CreatedOn just blanks
            // the display, because the clear button has already written it.
            if (DBRow.CreatedOn == this.dateTimePicker_dueDate.Value)
                this.dateTimePicker_dueDate.CustomFormat = " ";
            else
            {
                this.dateTimePicker_dueDate.CustomFormat = "MM/dd/yy HH:mm:ss";
                DBRow.DueDate = this.dateTimePicker_dueDate.Value;
            }
        }

        private void textBox_estHours_TextChanged(object sender, EventArgs e)
        {
            float cur;
            // Text that does not parse, such as an empty box, leaves the previous hours in the
            // row.
            if (float.TryParse(this.textBox_estHours.Text, out cur))
            {
                DBRow.EstWorkHours = cur;
            }
        }

        private void textBox_estHours_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys pass only if they are backspace, digits, or a '.' when none is present.
            // Pasted text is not filtered here.
            if (!((e.KeyChar == (char)Keys.Back) || Char.IsDigit(e.KeyChar)))
            {
                //allow one decimal point in the est hours
                if (!((e.KeyChar == '.') && !this.textBox_estHours.Text.Contains(".")))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Writes on every keystroke, so the row always holds the current text.
        /// </summary>
        private void textBox_description_TextChanged(object sender, EventArgs e)
        {
            DBRow.Description = this.textBox_description.Text;
        }

        private void textBox_taskTitle_TextChanged(object sender, EventArgs e)
        {
            DBRow.Title = this.textBox_taskTitle.Text;
        }

        /// <summary>
        /// Closing is cancelled and replaced by a 75 ms slide-out, whose last tick calls Hide and
        /// so disposes the form.
        /// </summary>
        private void WhiteForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.HideOverTime(taskulonHwnd, 75);
        }

        private void toolStripButton_Start_Click(object sender, EventArgs e)
        {
            // The time is taken before the dialog opens, so the history entry records when the
            // button was pressed, not when OK was clicked.
            DateTime Now = DateTime.Now;
            Interruption interruption = new Interruption();
            interruption.Text = "Taskulon5000 Task Started";
            interruption.label1.Text = "Please enter a description (Optional)";
            interruption.btn_OK.Text = "OK - Start Task";
            // Only OK records anything. On OK it adds a WORKING history entry, stores the status
            // on the row, and sets the buttons as PopulateForm does for WORKING. Cancel leaves the
            // row and buttons unchanged.
            if (interruption.ShowDialog() == DialogResult.OK)
            {
                string sDescription = interruption.description.Text;
                ((Tasks)_dbRow.Table.DataSet).TaskHistory.AddTaskHistoryRow(_dbRow.NodeID, Now, sDescription, (int)Types.WorkStatus.WORKING);
                _dbRow.CurrentWorkStatus = (int)Types.WorkStatus.WORKING;
                this.toolStripButton_Pause.Enabled = true;
                this.toolStripButton_Stop.Enabled = true;
                this.toolStripButton_Start.Enabled = false;
            }
            interruption.Dispose();
        }

        private void toolStripButton_Pause_Click(object sender, EventArgs e)
        {
            DateTime Now = DateTime.Now;
            Interruption interruption = new Interruption();
            interruption.Text = "Taskulon5000 Task Paused";
            interruption.label1.Text = "Please enter a description (Optional)";
            interruption.btn_OK.Text = "OK - Pause Task";

            // On OK it records a PAUSED history entry and status. The buttons then allow only
            // Start or Stop, matching the PAUSED case in PopulateForm.
            if (interruption.ShowDialog() == DialogResult.OK)
            {
                string sDescription = interruption.description.Text;
                ((Tasks)_dbRow.Table.DataSet).TaskHistory.AddTaskHistoryRow(_dbRow.NodeID, Now, sDescription, (int)Types.WorkStatus.PAUSED);
                _dbRow.CurrentWorkStatus = (int)Types.WorkStatus.PAUSED;
                this.toolStripButton_Pause.Enabled = false;
                this.toolStripButton_Stop.Enabled = true;
                this.toolStripButton_Start.Enabled = true;
            }
            interruption.Dispose();
        }

        private void toolStripButton_Stop_Click(object sender, EventArgs e)
        {
            DateTime Now = DateTime.Now;
            Interruption interruption = new Interruption();
            interruption.Text = "Taskulon5000 Task Stoped";
            interruption.label1.Text = "Please enter a description (Optional)";
            interruption.btn_OK.Text = "OK - Stop Task";

            // On OK it records a STOPPED history entry and status, leaving only Start enabled.
            if (interruption.ShowDialog() == DialogResult.OK)
            {
                string sDescription = interruption.description.Text;
                ((Tasks)_dbRow.Table.DataSet).TaskHistory.AddTaskHistoryRow(_dbRow.NodeID, Now, sDescription, (int)Types.WorkStatus.STOPPED);
                _dbRow.CurrentWorkStatus = (int)Types.WorkStatus.STOPPED;
                this.toolStripButton_Pause.Enabled = false;
                this.toolStripButton_Stop.Enabled = false;
                this.toolStripButton_Start.Enabled = true;
            }
            interruption.Dispose();
        }

        private void toolStripButton_Note_Click(object sender, EventArgs e)
        {
            DateTime Now = DateTime.Now;
            Interruption interruption = new Interruption();
            interruption.Text = "Taskulon5000 Task Note";
            interruption.label1.Text = "Please enter a description (Optional)";
            interruption.btn_OK.Text = "OK - Add Note";

            // A note adds a history entry with the NOTE status but leaves CurrentWorkStatus and
            // the buttons unchanged.
            if (interruption.ShowDialog() == DialogResult.OK)
            {
                string sDescription = interruption.description.Text;
                ((Tasks)_dbRow.Table.DataSet).TaskHistory.AddTaskHistoryRow(_dbRow.NodeID, Now, sDescription, (int)Types.WorkStatus.NOTE);
            }

            interruption.Dispose();
        }
        private void toolStripButton_History_Click(object sender, EventArgs e)
        {
            // Opens the row's history for editing in a modal dialog and disposes it once closed.
            frmEditHistory eH = new frmEditHistory(_dbRow);
            eH.ShowDialog();
            eH.Dispose();
        }

        private void toolStripButton_Private_CheckedChanged(object sender, EventArgs e)
        {
            // CheckOnClick toggles the button itself. This copies the new state into the row.
            _dbRow.Private = this.toolStripButton_Private.Checked;
        }
    }
}
