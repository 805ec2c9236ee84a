/*
 * Owner-draws a task tree by handling its own reflected custom-draw notifications. WndProc lets
 * the base control run first, then passes NM_CUSTOMDRAW to handleNotify. At the pre-paint stage
 * handleNotify asks for per-item and post-paint callbacks. It then draws each item itself and
 * suppresses default item drawing, and it paints a hint message when there are no nodes. DrawTree
 * draws each row left to right, passing a running indent by ref so each icon and the due date
 * lands after the previous one. The draw steps cast each node's Tag to a task row and share one
 * brush and pen, so each step sets colors before using them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Taskulon.TreeViewer 
{
	public class TreeViewEX : TreeView
	{
        #region Windows APIs
        private const int WM_USER   = 0x0400;
        private const int WM_NOTIFY = 0x004E;
        #endregion

        #region OCM
        /// <summary>
        /// A WM_NOTIFY reflected back to the control that sent it arrives as 0x2000 plus the
        /// message, so OCM_NOTIFY is 0x204E.
        /// </summary>
        private const int OCM__BASE   = WM_USER + 0x1c00;
        private const int OCM_NOTIFY  = (OCM__BASE + WM_NOTIFY);
        #endregion

        #region Defines the notification structure header member if an interior structure
        private const int NM_FIRST    = 0x00000000;
        /// <summary>
        /// Compared with the signed notification code read from the header, so it stays negative
        /// (-12).
        /// </summary>
        private const int NM_CUSTOMDRAW = NM_FIRST - 12;
        #endregion

        #region comctl32.h
        private const int CDRF_DODEFAULT            = 0x00000000;
        private const int CDRF_SKIPDEFAULT          = 0x00000004;

        private const int CDDS_PREPAINT             = 0x00000001;
        private const int CDDS_POSTPAINT            = 0x00000002;
        private const int CDDS_ITEM                 = 0x00010000;
        /// <summary>
        /// Item stages combine the item flag with the paint stage, so item pre-paint is 0x10001 and
        /// item post-paint is 0x10002.
        /// </summary>
        private const int CDDS_ITEMPREPAINT         = (CDDS_ITEM | CDDS_PREPAINT);
        private const int CDDS_ITEMPOSTPAINT        = (CDDS_ITEM | CDDS_POSTPAINT);

        private const int CDRF_NOTIFYITEMDRAW       = 0x00000020;
        private const int CDRF_NOTIFYPOSTPAINT      = 0x00000010;

        private const int CDIS_FOCUS                = 0x00010;
        private const int CDIS_HOT                  = 0x00040;
        #endregion
        
        /// <summary>
        /// Every draw step recolors these shared objects before using them, and DrawLines
        /// temporarily changes the pen's dash style.
        /// </summary>
        private SolidBrush _brush;
        private Pen _pen;
        /// <summary>
        /// Pixel gaps; PRIVATE_PAD is also used as the general spacing after the title and inside
        /// the expand box.
        /// </summary>
        private const int      TIMER_PAD = 2;
        private const int      PRIVATE_PAD = 2;
        /// <summary>
        /// Holds an 11x11 icon strip that is indexed by ImageStrip.
        /// </summary>
        private ImageList _imageList;
        /// <summary>
        /// The order of members gives the image index, so reordering them changes which icon is
        /// drawn.
        /// </summary>
        protected enum ImageStrip
        {
            PRIVATE,
            TIMER,
            PAUSED,
            DOWNLOADED
        }

        public TreeViewEX()
        {
           try
            {
              // If loading throws, the exception is swallowed and _imageList stays null.
              _imageList = RalneTor.Common.ResourceHelper.LoadBitmapStrip(Resource.treeView, new Size(11, 11),
                         true, Point.Empty);
               
            }
            catch (Exception)
            {
            }

            _pen = new Pen(Color.Black);
            _brush = new SolidBrush(SystemColors.Window);
		}

        /// <summary>
        /// Calls the base first, then inspects the message, so a custom-draw handler result
        /// replaces whatever the base left in m.Result.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc (ref m);

            switch(m.Msg) {

                case OCM_NOTIFY:

                    // Reads only the common header to learn the notification code before the
                    // larger custom-draw structure is read.
                    RalneTor.Common.NMHDR nmhdr = (RalneTor.Common.NMHDR) m.GetLParam(typeof(RalneTor.Common.NMHDR));
                    switch(nmhdr.code) 
                    {
                        case NM_CUSTOMDRAW:
                            handleNotify(ref m);
                        break;
                    }
                break;
            }
        } //  WndProc()

        /// <summary>
        /// Sets Result to 0 (default drawing) first, so stages not handled below and notifications
        /// from other windows keep normal painting. Every path returns false, and WndProc ignores
        /// the value.
        /// </summary>
        private bool handleNotify(ref Message m)
        {
            m.Result = (IntPtr) 0;
            RalneTor.Common.NMTVCUSTOMDRAW nmtvcd = (RalneTor.Common.NMTVCUSTOMDRAW) m.GetLParam(typeof(RalneTor.Common.NMTVCUSTOMDRAW));

            if(nmtvcd.nmcd.hdr.hwndFrom != Handle) 
            {
                return false;
            }

            switch(nmtvcd.nmcd.dwDrawStage)
            {
                case CDDS_PREPAINT:
                    // Requesting both flags here makes the control send the item pre-paint and
                    // control post-paint stages handled below.
                    m.Result = (IntPtr) (CDRF_NOTIFYITEMDRAW | CDRF_NOTIFYPOSTPAINT);
                    break;
                
                case CDDS_ITEMPREPAINT:
                    // DrawTree copies its structure back and sets the result itself. The copy read
                    // before drawing is then written back again and the skip-default result is set
                    // again, so the native item is never drawn over the custom one.
                    DrawTree(ref m);
                    Marshal.StructureToPtr(nmtvcd, m.LParam, true);
                    m.Result = (IntPtr) (CDRF_SKIPDEFAULT );
                    break;

                case CDDS_POSTPAINT:
                    // The whole-control post-paint stage is used only for an empty tree, to draw
                    // the hint over the blank area.
                    if(Nodes.Count == 0)
                        DrawBK(ref m);
                    break;

                case CDDS_ITEMPOSTPAINT:
                    
                    break;
            }
            return false;
        }

        /// <summary>
        /// Copies the notification structure out of lParam to get the device context. It fills the
        /// whole client area with the background color, then wraps the hint text into a 140x200 box
        /// at x=12 on the client rectangle's top, and writes the structure back.
        /// </summary>
        private void DrawBK(ref Message m) {
            RalneTor.Common.NMTVCUSTOMDRAW nmtvcd = new RalneTor.Common.NMTVCUSTOMDRAW();
            
            RalneTor.Common.Kernel32.RtlMoveMemory(ref nmtvcd, m.LParam, Marshal.SizeOf(nmtvcd));

            Graphics g = Graphics.FromHdc(nmtvcd.nmcd.hdc);
            _brush.Color = BackColor;
            Rectangle r = ClientRectangle;
            
            g.FillRectangle(_brush, this.ClientRectangle);
            r.Size = new Size(140, 200);
            r.X = 12;
            g.DrawString("You currently have zero tasks in your task list." + Environment.NewLine + Environment.NewLine + "Right click anywhere in this area to add a new task to your task list.", Font, SystemBrushes.GrayText, r);
           
            RalneTor.Common.Kernel32.RtlMoveMemory(m.LParam, ref nmtvcd, Marshal.SizeOf(nmtvcd));
            
            g.Dispose();
        }

        /// <summary>
        /// Maps the native item handle in dwItemSpec to its managed node, then paints in order: the
        /// background, lines, expand box, title, and then the icons and date after the title. The
        /// later steps draw over the row background, so this order matters. Example with 11px icons
        /// and a private, working task: indent starts at 2, so the private icon is drawn at the
        /// title's right + 4 and indent becomes 17. The timer is drawn at + 19 and indent becomes
        /// 32. The date then starts at + 34.
        /// </summary>
        private void DrawTree(ref Message m)
        {
            RalneTor.Common.NMTVCUSTOMDRAW nmtvcd = new RalneTor.Common.NMTVCUSTOMDRAW();
            
            RalneTor.Common.Kernel32.RtlMoveMemory(ref nmtvcd, m.LParam, Marshal.SizeOf(nmtvcd));

            TreeNode n = TreeNode.FromHandle(this, nmtvcd.nmcd.dwItemSpec);
            Graphics g = Graphics.FromHdc(nmtvcd.nmcd.hdc);
            Rectangle r = n.Bounds;
            // A selected row gets only a title-width highlight. Other rows get a full-width strip
            // of background so earlier paint on that row is cleared.
            if(n.IsSelected) {
                DrawSelected(g, n);
            }
            else {
                _brush.Color = BackColor;
                g.FillRectangle(_brush, ClientRectangle.Left, r.Y, ClientRectangle.Width, r.Height);
            }
            
            DrawLines(g, r, nmtvcd.iLevel, n);
            DrawBox(g, r, n);
            // The hot flag from the item state underlines the title.
            DrawText(g, r, n, ((nmtvcd.nmcd.uItemState & CDIS_HOT) != 0));

            int indent = PRIVATE_PAD;
            DrawPrivate(g, n, ref indent);
            DrawTimer(g, n, ref indent);
            DrawDownloaded(g, n, ref indent);
            DrawDueDate(g, n, ref indent);

            RalneTor.Common.Kernel32.RtlMoveMemory(m.LParam, ref nmtvcd, Marshal.SizeOf(nmtvcd));
            m.Result = ((IntPtr) CDRF_SKIPDEFAULT);

            g.Dispose();
        }

        /// <summary>
        /// Checks only this node's Downloaded flag. The icon goes at the title's right plus indent
        /// and one pad, and indent grows by the icon width plus two pads.
        /// </summary>
        private void DrawDownloaded(Graphics g, TreeNode n, ref int indent)
        {
            if(IsDownloaded(n))
            {
                RectangleF r = n.Bounds;
                r.Width = g.MeasureString(((Database.Tasks.TaskListRow) n.Tag).Title, this.Font).Width;
                g.DrawImage(_imageList.Images[(int) ImageStrip.DOWNLOADED], r.Right + indent + PRIVATE_PAD, r.Y);
                
                indent += 2 * PRIVATE_PAD + _imageList.ImageSize.Width;
            }
        }

        /// <summary>
        /// Because IsPrivate also checks ancestors, every descendant of a private task shows this
        /// icon too.
        /// </summary>
        private void DrawPrivate(Graphics g, TreeNode n, ref int indent)
        {
            if(IsPrivate(n))
            {
                RectangleF r = n.Bounds;
                r.Width = g.MeasureString(((Database.Tasks.TaskListRow) n.Tag).Title, this.Font).Width;
                g.DrawImage(_imageList.Images[(int) ImageStrip.PRIVATE], r.Right + indent + PRIVATE_PAD, r.Y);
                
                indent += 2 * PRIVATE_PAD + _imageList.ImageSize.Width;
            }
        }

        /// <summary>
        /// Working is checked before paused, so at most one of the two icons is drawn and indent
        /// advances at most once.
        /// </summary>
        private void DrawTimer(Graphics g, TreeNode n, ref int indent)
        {
            RectangleF r = n.Bounds;
            r.Width = g.MeasureString(((Database.Tasks.TaskListRow) n.Tag).Title, this.Font).Width;
                
            if(IsWorking(n))
            {
                g.DrawImage(_imageList.Images[(int) ImageStrip.TIMER], r.Right + indent + PRIVATE_PAD, r.Y);
                indent += TIMER_PAD + PRIVATE_PAD + _imageList.ImageSize.Width;
            }
            else if(IsPaused(n))
            {
                g.DrawImage(_imageList.Images[(int) ImageStrip.PAUSED], r.Right + indent + PRIVATE_PAD, r.Y);
                indent += TIMER_PAD + PRIVATE_PAD + _imageList.ImageSize.Width;
            }
        }
        
        /// <summary>
        /// A due date equal to the creation time counts as no due date and draws nothing. Checked
        /// nodes also show no date. The color is salmon for today, red for past dates and gray text
        /// otherwise.
        /// </summary>
        private void DrawDueDate(Graphics g, TreeNode n, ref int indent)
        {
            Database.Tasks.TaskListRow tlr = (Database.Tasks.TaskListRow) n.Tag;
            RectangleF r = n.Bounds;
            r.Width = g.MeasureString(tlr.Title, this.Font).Width;
            
            if(tlr.DueDate == tlr.CreatedOn)
            {
                return;
            }

            if(!n.Checked)
            {
                DateTime d = tlr.DueDate;
                string dateString = DateString(d);
                RectangleF dateBounds = DateBounds(r, dateString, n, indent);
                DueWhen w = DueToday(d);
                if(w == DueWhen.TODAY) 
                {
                    _brush.Color = Color.Salmon;
                }
                else if(w == DueWhen.PAST)
                {
                    _brush.Color = Color.Red;
                }
                else
                {
                    _brush.Color = SystemColors.GrayText;
                }
                g.DrawString(dateString, this.Font, _brush, dateBounds);
            }
        }

        /// <summary>
        /// The highlight covers only the title's measured width, not the icons. Its height is
        /// reduced by one so the outline's bottom edge stays inside the row.
        /// </summary>
        private void DrawSelected(Graphics g, TreeNode n)
        {
            Database.Tasks.TaskListRow tlr = (Database.Tasks.TaskListRow) n.Tag;
            RectangleF r = n.Bounds;
            r.Width = g.MeasureString(tlr.Title, this.Font).Width;
            r.Height -= 1;
            _pen.Color = Color.DarkBlue;
            _brush.Color = Color.AliceBlue;
            g.FillRectangle(_brush, r);
            g.DrawRectangle(_pen, r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>
        /// Walks from the node up through each ancestor and returns true at the first row with
        /// Private set, skipping null tags. Any exception, such as a Tag that is not a task row,
        /// ends the walk with false.
        /// </summary>
        internal bool IsPrivate(TreeNode n)
        {
            try
            {
                if(n.Tag != null)
                {
                    if(((Database.Tasks.TaskListRow) n.Tag).Private)
                    {
                        return true;
                    }
                }

                while(n.Parent != null)
                {
                    n = n.Parent;
                    if(n.Tag != null)
                    {
                        if(((Database.Tasks.TaskListRow) n.Tag).Private)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // do nothing.
            }

            return false;
        }

        /// <summary>
        /// Unlike IsPrivate, this looks only at the node itself.
        /// </summary>
        private bool IsDownloaded(TreeNode n)
        {
            try
            {
                if(n.Tag != null)
                {
                    if(((Database.Tasks.TaskListRow) n.Tag).Downloaded)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // do nothing.
            }

            return false;
        }

        /// <summary>
        /// Compares the row's integer work status with the enum value. A null or non-row Tag gives
        /// false.
        /// </summary>
        internal bool IsWorking(TreeNode n)
        {
            try
            {
                if(n.Tag != null)
                {
                    if(((Database.Tasks.TaskListRow) n.Tag).CurrentWorkStatus == (int) Taskulon.Database.Types.WorkStatus.WORKING)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // do nothing.
            }

            return false;
        }
        
        internal bool IsPaused(TreeNode n)
        {
            try
            {
                if(n.Tag != null)
                {
                    if(((Database.Tasks.TaskListRow) n.Tag).CurrentWorkStatus == (int) Taskulon.Database.Types.WorkStatus.PAUSED)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // do nothing.
            }

            return false;
        }

        /// <summary>
        /// Builds the node's Text so the native control sizes the item wide enough for the extras.
        /// Each status adds a short marker word and one icon width to the target width, and a set
        /// due date adds its string and width plus a pad. If the resulting text is still narrower
        /// than the target, a dot and then underscores are added until it is not. DrawText draws
        /// the row's Title for tagged nodes, so this text only affects the item bounds.
        /// </summary>
        public void GenerateNodeLabel(TreeNode n)
        {
            Graphics g = Graphics.FromHwnd(Handle);
            string text = ((Database.Tasks.TaskListRow) n.Tag).Title;
            float nodeWidth;
            
            SizeF label = g.MeasureString(text, this.Font);
            // The title width is truncated to whole pixels; for example, 60.7 becomes 60.
            nodeWidth = (int) label.Width;
            if(IsPrivate(n))
            {
                text = text + " prv";
                nodeWidth += _imageList.ImageSize.Width;
            }
            if(IsWorking(n))
            {
                text = text + " wrk";
                nodeWidth += _imageList.ImageSize.Width;
            }
            if(IsPaused(n))
            {
                text = text + " psd";
                nodeWidth += _imageList.ImageSize.Width;
            }
            if(IsDownloaded(n)) 
            {
                text = text + " nwk";
                nodeWidth += _imageList.ImageSize.Width;
            }
            if(((Database.Tasks.TaskListRow) n.Tag).DueDate != ((Database.Tasks.TaskListRow) n.Tag).CreatedOn)
            { 
                text = text + " " + DateString(((Database.Tasks.TaskListRow) n.Tag).DueDate);
                nodeWidth += (g.MeasureString(DateString(((Database.Tasks.TaskListRow) n.Tag).DueDate), this.Font).Width + PRIVATE_PAD);
            }
            SizeF l = g.MeasureString(text, this.Font);
            if(l.Width < nodeWidth)
            { 
                text = text + ".";
                while(g.MeasureString(text, this.Font).Width < nodeWidth)
                {
                    text += "_";
                }
            }

            n.Text = text;
            g.Dispose();
        }
        
        public enum DueWhen
        {
            PAST = 1,
            TODAY = 2,
            FUTURE = 3
        }

        /// <summary>
        /// Builds a font from the control font with added styles. Hot adds underline and the
        /// hot-track color. Checked adds strikeout and gray text, and its color wins when both
        /// apply. Priority colors apply only when neither is set.
        /// </summary>
        private void DrawText(Graphics g, Rectangle r, TreeNode n, bool isHot)
        {
            // This clone is disposed where it is replaced below; the font made then is disposed at
            // the end.
            Font f = (Font) Font.Clone();
            FontStyle fs = Font.Style;

            if(isHot) 
            {
                fs |= FontStyle.Underline;
                _brush.Color = SystemColors.HotTrack;
            }

            if(n.Checked)
            {
                fs |= FontStyle.Strikeout;
                _brush.Color = SystemColors.GrayText;
            }
            
            f.Dispose();
            f = new Font(Font.FontFamily, Font.Size, fs);
            if(n.Tag != null)
            { 
                try
                {
                    Database.Tasks.TaskListRow tlr = (Database.Tasks.TaskListRow) n.Tag;
                    if(!isHot && !n.Checked)
                    {
                        // A null priority or a missing priority row falls back to ForeColor.
                        // Otherwise the priority's ForeColor string is read as an HTML color.
                        if(tlr.IsNull("Priority") || tlr.PriorityRow == null)
                        { 
                            _brush.Color = ForeColor;
                        }
                        else
                        {
                            _brush.Color = System.Drawing.ColorTranslator.FromHtml(tlr.PriorityRow.ForeColor);
                        }
                    }

                    // Draws the row's Title rather than the node Text, so markers and padding
                    // added by GenerateNodeLabel are not shown. Any exception here, including a
                    // bad color string, skips the text.
                    g.DrawString(tlr.Title, f, _brush, n.Bounds.Location);
                }
                catch(Exception )
                {
                }
            }
            else
            {
                // Nodes without a row draw their own Text in the normal window text color.
                _brush.Color = SystemColors.WindowText;
                g.DrawString(n.Text, f, _brush, n.Bounds.Location);
            }
            f.Dispose();
        }     //  DrawText()

        /// <summary>
        /// Places the date box after the title, one pad and the current indent to the right, with
        /// the title's Y and height. Its width is the measured date width plus one pad, using a
        /// separate window Graphics for the measurement.
        /// </summary>
        public RectangleF DateBounds(RectangleF r, string dateString, TreeNode n, int indent)
        {
            RectangleF rVal = r;
            rVal.X += rVal.Width + PRIVATE_PAD + indent;
            Graphics g = Graphics.FromHwnd(Handle);
            rVal.Width = g.MeasureString(dateString, this.Font).Width + PRIVATE_PAD;
            g.Dispose();
            return new RectangleF(rVal.X, rVal.Y, rVal.Width, rVal.Height);
        }

        /// <summary>
        /// MinValue means the date is not set and gives FUTURE. A date with the same day, month and
        /// year as now is TODAY whatever its time. Otherwise, anything before today's midnight is
        /// PAST. For example, yesterday at 23:59 is PAST and tomorrow at 00:00 is FUTURE.
        /// </summary>
        public DueWhen DueToday(DateTime time)
        {
            if(time != DateTime.MinValue)
            {
                int dayNow = DateTime.Now.Day;
                int day = time.Day;
                int yearNow = DateTime.Now.Year;
                int year = time.Year;
                int monthNow = DateTime.Now.Month;
                int month = time.Month;

                if ( (day == dayNow) && (year == yearNow) && (month == monthNow))
                {
                    return DueWhen.TODAY;
                }
                if(time < DateTime.Today)
                {
                    return DueWhen.PAST;
                }
            }
            return DueWhen.FUTURE;
        }

        public string DateString(DateTime time)
        {
            // Init to blank
            string val = " ";

            // if the time is exactly datetime.minimum then we haven't defined it.
            if(time != System.DateTime.MinValue) {
                
                // if the due date is today show hh:mm, 
                if(DueToday(time) == DueWhen.TODAY)
                {
                    // For today with a time, the result is a 12-hour form: 14:05 becomes
                    // "[2:05p]", 12:30 becomes "[12:30p]" and 9:30 becomes "[9:30a]".
                    int hour = time.Hour;
                    int minute = time.Minute;

                    if((hour != 0) || (minute != 0))
                    {
                        string amOrpm = "a";
                        if(hour == 12)
                        {
                            amOrpm = "p";
                        }
                        else if(hour > 12)
                        {
                            hour -= 12;
                            amOrpm = "p";
                        }
                        string mm = ":";
                        if(minute < 10)
                        {
                            mm += "0";
                        }
                        val = "[" + hour + mm + minute + amOrpm + "]";
                    }
                    else
                    {
                        // Today at exactly midnight shows month/day like other dates, for example
                        // "(3/7)".
                        val = "(" + time.Month + "/" + 
                            time.Day + ")";
                    }
                }
                else
                {
                    val = "(" + time.Month + 
                        "/" + 
                        time.Day + 
                        ")";
                }
            }
            return val;
        }

        /// <summary>
        /// Draws only for nodes with children whose box is inside the client area. A dark copy is
        /// offset by PRIVATE_PAD as a shadow, then the background-filled box, outline and minus bar
        /// go on top. A collapsed node gets a vertical bar as well, which turns the minus into a
        /// plus.
        /// </summary>
        private void DrawBox(Graphics g, Rectangle r, TreeNode n)
        {
            _pen.Color = SystemColors.WindowText;
            Rectangle box = BoxBounds(r);
        
            if(n.Nodes.Count > 0)
            {
                if(ClientRectangle.IntersectsWith(box))
                {
                    _brush.Color = SystemColors.ControlDark;

                    g.FillRectangle(_brush, box.Left + PRIVATE_PAD, box.Top + PRIVATE_PAD, box.Width, box.Height);
                    _brush.Color = n.TreeView.BackColor;
                    g.FillRectangle(_brush, box.Left, box.Top, box.Width, box.Height);
                    g.DrawRectangle(_pen, box.Left, box.Top, box.Width, box.Height);
                
                    // Draw the Minus
                    g.DrawLine(_pen, box.Left + PRIVATE_PAD, box.Top + box.Height / 2, box.Right - PRIVATE_PAD, box.Top + box.Height / 2);
                    if(!n.IsExpanded)
                    {
                        g.DrawLine(_pen, box.Left + box.Width / 2, box.Top + PRIVATE_PAD, box.Left + box.Width / 2, box.Bottom - PRIVATE_PAD);
                    }
                }
            }
        }

        /// <summary>
        /// Centers an 8x8 box in the indent column left of the item. For example, with Indent 19,
        /// Left 40 and row height 16, X = 40 - 19 + 5 = 26 and Y = top + 4.
        /// </summary>
        private Rectangle BoxBounds(Rectangle r)
        {
            Rectangle box = r;

            box.Width  = 8;
            box.Height = 8;

            box.X = r.Left - Indent + (Indent - box.Width) / 2;
            box.Y = r.Y + (r.Height - box.Height) / 2;
            
            return box;
        }

        /// <summary>
        /// Draws dotted connectors. A child node gets a stub from 8px left of its bounds and a
        /// vertical line at Left-9. That line runs the full row height when the node has a later
        /// sibling, and stops at the middle for the last child.
        /// </summary>
        private void DrawLines(Graphics g, Rectangle r, int level, TreeNode n)
        {
            _pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            _pen.Color = Color.DimGray;
            if(n.Parent != null)
            {
				g.DrawLine(_pen, r.Left - 8, r.Bottom - r.Height / 2 - 1, r.Left, r.Bottom - r.Height / 2 - 1);
				if(n.Parent.Nodes.IndexOf(n) < (n.Parent.Nodes.Count - 1))
				{
					g.DrawLine(_pen, r.Left - 9, r.Top, r.Left - 9, r.Bottom);
				}
				else				
				{
					g.DrawLine(_pen, r.Left - 9, r.Top, r.Left - 9, r.Bottom - r.Height / 2 - 1);
				}
				// For each ancestor that has a later sibling, continues that ancestor's vertical
				// line through this row at its own column.
				for(TreeNode temp = n.Parent; temp != null; temp = temp.Parent)
				{
					if((temp.Parent != null) && (temp.Parent.Nodes.IndexOf(temp) < temp.Parent.Nodes.Count - 1))
					{
						r.X = temp.Bounds.Left;
						g.DrawLine(_pen, r.Left - 9, r.Top, r.Left - 9, r.Bottom);
					}
				}

			}
			else if(n.Nodes.Count > 0)
			{
				// A root node with children gets only the horizontal stub.
				g.DrawLine(_pen, r.Left - 8, r.Bottom - r.Height / 2 - 1, r.Left, r.Bottom - r.Height / 2 - 1);
			}
            // Restored so that DrawBox, which follows, draws solid outlines.
            _pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        } 

		/// <summary>
		/// Maps a native item handle to the managed node's bounds.
		/// </summary>
		private Rectangle GetItemRect(IntPtr hTreeItem)
		{
			return TreeNode.FromHandle(this, hTreeItem).Bounds;
						
		} //  GetItemRect()

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Maps a native item handle to the managed node's Text.
		/// </summary>
		private string GetItemText(IntPtr hTreeItem)
		{
			return TreeNode.FromHandle(this, hTreeItem).Text;
						
		} //  GetItemText()

	} //  class TreeView
} //  namespace
