/*
 * A borderless Windows Forms window that draws its own border, title, close box and grip marks,
 * and handles non-client messages itself to give dragging, resizing and closing. The SizeSide
 * stored in _sizeSide, set through SideOfSize or SideOfDock, decides which corners get grip marks
 * in OnPaint and which edges return resize hit codes in WndProc. WndProc answers WM_NCHITTEST with
 * edge, caption or close codes and closes the form on a non-client left click inside the close
 * box. It also enforces MinSizeEX during WM_SIZING by rewriting the proposed rectangle. The form
 * owns its pen and brush and frees them in Dispose, and changing their colour or width repaints at
 * once.
 */
#region StandardInclude
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using RalneTor.Common;
#endregion

namespace RalneTor.SimpleForm
{   
    public class Form:System.Windows.Forms.Form
    {        
        /// <summary>
        /// Only WM_SIZING reads this, and no setter checks it; at its default of 0 by 0 the clamp
        /// never fires for a rectangle whose right is not left of its left and whose bottom is not
        /// above its top.
        /// </summary>
        private System.Drawing.Size _minSizeEX= new System.Drawing.Size(0, 0);

        /// <summary>
        /// Starts as LEFT in the constructor; OnPaint and the WM_NCHITTEST handler both branch on
        /// it, so a change shows up on the next repaint or hit test.
        /// </summary>
        private SizeSide _sizeSide;
        /// <summary>
        /// Hover state of the close box, kept so MouseOverClose repaints only when it actually
        /// flips.
        /// </summary>
        private bool _mouseOverClose;
        /// <summary>
        /// Created here and disposed in Dispose; the BorderPen setters change this instance in
        /// place rather than replacing it.
        /// </summary>
        private Pen _borderPen;
        private SolidBrush _textBrush;

        public Form()
        {
            InitializeComponent();
            // The border and grip marks are placed from ClientRectangle, so every size change must
            // repaint the whole frame.
            SizeChanged += Form_SizeChanged;
            _sizeSide = SizeSide.LEFT;            
            _borderPen = new Pen(Color.Black, 1);
            _textBrush = new SolidBrush(Color.Black);
        }

        #region PublicMembers

        public enum SizeSide
        {
            LEFT,
            RIGHT,
            TOP,
            BOTTOM
        }

        public virtual SizeSide SideOfSize
        {
            get
            {
                return _sizeSide;
            }
            set
            {
                _sizeSide = value;
            }
        }

        /// <summary>
        /// Gives the opposite side of the same stored field rather than a separate value, so
        /// setting SideOfDock to LEFT makes the resizable side RIGHT. Any value other than LEFT,
        /// RIGHT or TOP is treated as BOTTOM and maps to TOP.
        /// </summary>
        public virtual SizeSide SideOfDock
        {
            get
            {
                if (_sizeSide == SizeSide.LEFT)
                    return SizeSide.RIGHT;
                else if (_sizeSide == SizeSide.RIGHT)
                    return SizeSide.LEFT;
                else if (_sizeSide == SizeSide.TOP)
                    return SizeSide.BOTTOM;
                else
                    return SizeSide.TOP;
            }
            set
            {
                if (value == SizeSide.LEFT)
                    _sizeSide = SizeSide.RIGHT;
                else if (value == SizeSide.RIGHT)
                    _sizeSide = SizeSide.LEFT;
                else if (value == SizeSide.TOP)
                    _sizeSide = SizeSide.BOTTOM;
                else
                    _sizeSide = SizeSide.TOP;
            }
        }

        /// <summary>
        /// The setter recolours the shared brush and calls Refresh so the title redraws
        /// immediately.
        /// </summary>
        public virtual Color TitleTextColor
        {
            get { return _textBrush.Color; }
            set
            {
                _textBrush.Color = value;
                Refresh();
            }
        }

        /// <summary>
        /// Unlike the colour and width setters, this one does not repaint, because the value only
        /// matters while the user is resizing.
        /// </summary>
        public virtual Size MinSizeEX
        {
            get
            {
                return this._minSizeEX;
            }
            set
            {
                this._minSizeEX = value;
            }
        }

        public virtual Color BorderPenColor
        {
            get { return _borderPen.Color; }
            set
            {
                _borderPen.Color = value;
                Refresh();
            }
        }

        /// <summary>
        /// OnPaint truncates this width to an int when it insets the border rectangle, so a
        /// fractional width such as 2.5 is inset as 2.
        /// </summary>
        public virtual float BorderPenWidth
        {
            get { return _borderPen.Width; }
            set
            {
                _borderPen.Width = value;
                Refresh();
            }
        }

        #endregion

        #region PrivateMembers

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _borderPen.Dispose();
                _textBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Repaints on every size change because the border, grip marks and close box depend on the
        /// current size.
        /// </summary>
        private void Form_SizeChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// With FormBorderStyle.None there is no system frame, so the dragging, resizing and
        /// closing in WndProc take its place. The 20-pixel top padding keeps child controls below
        /// the drawn title and close box.
        /// </summary>
        private void InitializeComponent()
        {           
            Padding = new Padding(5, 20, 5, 5);
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
            FormBorderStyle = FormBorderStyle.None;
            SizeGripStyle=SizeGripStyle.Show;
            
            Name = "SimpleForm";
            Text = "SimpleForm";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The rectangle is shrunk by the pen width and shifted by half of it so the stroke,
            // which centres on the path, stays inside the client area. Example: a 200 by 100
            // client with width 3 gives X and Y of 1 (1.5 truncated) and a 197 by 97 rectangle.
            var r = ClientRectangle;
            r.Width -= (int) _borderPen.Width;
            r.Height -= (int) _borderPen.Width;
            r.X += (int) (_borderPen.Width/2);
            r.Y += (int) (_borderPen.Width/2);
            e.Graphics.DrawRectangle(_borderPen, r);
            e.Graphics.DrawString(Text, Font, _textBrush, 10, 2);

            // Two diagonal strokes, 8 and 5 pixels long, mark each resizable corner: bottom-left
            // for LEFT, bottom-right for RIGHT, both top corners for TOP, and both bottom corners
            // otherwise.
            if (_sizeSide == SizeSide.LEFT)
            {
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Bottom - 8),
                new Point(r.Left + 8, r.Bottom));
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Bottom - 5),
                new Point(r.Left + 5, r.Bottom));
            }
            else if (_sizeSide == SizeSide.RIGHT)
            {
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Bottom - 8),
                new Point(r.Right - 8, r.Bottom));
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Bottom - 5),
                new Point(r.Right - 5, r.Bottom));
            }
            else if (_sizeSide == SizeSide.TOP)
            {
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Top + 8),
                new Point(r.Left + 8, r.Top));
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Top + 5),
                new Point(r.Left + 5, r.Top));
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Top + 8),
                new Point(r.Right - 8, r.Top));
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Top + 5),
                new Point(r.Right - 5, r.Top));
            }
            else
            {
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Bottom - 8),
                new Point(r.Left + 8, r.Bottom));
                e.Graphics.DrawLine(_borderPen, new Point(r.Left, r.Bottom - 5),
                new Point(r.Left + 5, r.Bottom));
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Bottom - 8),
                new Point(r.Right - 8, r.Bottom));
                e.Graphics.DrawLine(_borderPen, new Point(r.Right, r.Bottom - 5),
                new Point(r.Right - 5, r.Bottom));
            }

            Rectangle cb = getCloseButton();
            
            // The fill follows the hover flag that the hit-test handler maintains through
            // MouseOverClose.
            if (_mouseOverClose)
                e.Graphics.FillRectangle(Brushes.LightPink, cb);
            else
                e.Graphics.FillRectangle(Brushes.LightBlue, cb);

            e.Graphics.DrawRectangle(_borderPen, cb);
        }

        private Rectangle getCloseButton()
        {
            // A 16 by 16 box 20 pixels in from the right edge of the form and 2 down. Example: a
            // form 300 wide gets a box spanning X 280 to 296.
            return new Rectangle(0, 0, 16, 16) {X = Width - 20, Y = 2};
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case User32.WM_NCHITTEST:
                    Rectangle cb = getCloseButton();
                    // LParam packs the cursor position in screen coordinates; it is split into
                    // words and converted to client coordinates before comparing with the form's
                    // size.
                    int x = MsgParams.LoWord(m.LParam.ToInt32());
                    int y = MsgParams.HiWord(m.LParam.ToInt32());
                    Point p = new Point(x, y);
                    p = PointToClient(p);                    

                    // The default handler runs first to set a baseline result, and the branches
                    // below overwrite it only where they match; otherwise that baseline is kept.
                    DefWndProc(ref m);

                    if (_sizeSide == SizeSide.LEFT)
                    {
                        // Each branch tests 15-pixel bands along its allowed edges, corners first
                        // so they win over a plain edge. Example: Height 400 and a point at 10,
                        // 390 satisfy X below 15 and Y above 385, giving HTBOTTOMLEFT.
                        if (p.X < 15 && p.Y > Height - 15)
                            m.Result = (IntPtr) User32.HTBOTTOMLEFT;
                        else if (p.X < 15 && p.Y < 15)
                            m.Result = (IntPtr) User32.HTTOPLEFT;
                        else if (p.X < 15)
                            m.Result = (IntPtr) User32.HTLEFT;
                        else if (p.Y > Height - 15)
                            m.Result = (IntPtr) User32.HTBOTTOM;
                        else if (p.Y < 15)
                            m.Result = (IntPtr) User32.HTTOP;
                    }
                    else if (_sizeSide == SizeSide.RIGHT)
                    {
                        if (p.X > Width - 15 && p.Y > Height - 15)
                            m.Result = (IntPtr) User32.HTBOTTOMRIGHT;
                        else if (p.X > Width - 15 && p.Y < 15)
                            m.Result = (IntPtr) User32.HTTOPRIGHT;
                        else if (p.X > Width - 15)
                            m.Result = (IntPtr) User32.HTRIGHT;
                        else if (p.Y > Height - 15)
                            m.Result = (IntPtr) User32.HTBOTTOM;
                        else if (p.Y < 15)
                            m.Result = (IntPtr) User32.HTTOP;
                    }
                    else if (_sizeSide == SizeSide.TOP)
                    {
                        // The TOP branch has no bottom-edge test and the bottom branch has no
                        // top-edge test, so only the sides named by the setting resize.
                        if (p.X < 15 && p.Y < 15)
                            m.Result = (IntPtr) User32.HTTOPLEFT;
                        else if (p.X < 15)
                            m.Result = (IntPtr) User32.HTLEFT;
                        else if (p.X > Width-15 && p.Y < 15)
                            m.Result = (IntPtr)User32.HTTOPRIGHT;
                        else if (p.X > Width - 15)
                            m.Result = (IntPtr) User32.HTRIGHT;
                        else if (p.Y < 15)
                            m.Result = (IntPtr)User32.HTTOP;
                    } else //bottom
                    {
                        if (p.X < 15 && p.Y > Height - 15)
                            m.Result = (IntPtr)User32.HTBOTTOMLEFT;
                        else if (p.X < 15)
                            m.Result = (IntPtr)User32.HTLEFT;
                        else if (p.X > Width - 15 && p.Y > Height - 15)
                            m.Result = (IntPtr)User32.HTBOTTOMRIGHT;
                        else if (p.X > Width - 15)
                            m.Result = (IntPtr)User32.HTRIGHT;
                        else if (p.Y > Height - 15)
                            m.Result = (IntPtr) User32.HTBOTTOM;
                    }

                    // Checked after the edge tests so the close box overrides any resize code that
                    // overlaps it.
                    if (cb.Contains(p))
                    {
                        m.Result = (IntPtr) User32.HTCLOSE;
                        MouseOverClose(true);
                    }
                    else
                    {
                        // Points between 5 and 30 pixels from the top report HTCAPTION so the
                        // system drags the window; this overrides an HTTOP result from the edge
                        // checks for y 6 to 14, so the top edge resizes only within the first 5
                        // pixels. Side edges and corners keep their result.
                        if (p.Y < 30 && p.Y > 5 && m.Result != (IntPtr) User32.HTLEFT && m.Result != (IntPtr) User32.HTRIGHT
                            && m.Result != (IntPtr) User32.HTTOPLEFT && m.Result != (IntPtr) User32.HTTOPRIGHT)
                        {
                            m.Result = (IntPtr) User32.HTCAPTION;
                            MouseOverClose(false);
                        }
                        else
                        {
                            MouseOverClose(false);
                        }
                    }
                    break;

                // Because the hit test returns HTCLOSE over the box, a click there arrives as a
                // non-client button-down; its position is converted the same way and tested
                // against the box again before closing.
                case User32.WM_NCLBUTTONDOWN:
                    Rectangle cbLMB = getCloseButton();
                    int xLMB = MsgParams.LoWord(m.LParam.ToInt32());
                    int yLMB = MsgParams.HiWord(m.LParam.ToInt32());
                    Point pLMB = new Point(xLMB, yLMB);
                    pLMB = PointToClient(pLMB);
                    if (cbLMB.Contains(pLMB)) Close();
                    else base.WndProc(ref m);
                    break;
                case User32.WM_SIZING:

                    // LParam points to the proposed window rectangle in screen coordinates; it is
                    // copied into a local RECT, adjusted, and copied back.
                    RECT sizingRect = new RECT();
                    Kernel32.RtlMoveMemory(ref sizingRect, m.LParam,
                    Marshal.SizeOf(sizingRect));
                    if (sizingRect.right - sizingRect.left < _minSizeEX.Width
                    || sizingRect.bottom - sizingRect.top < _minSizeEX.Height)
                    {
                        // Width is clamped by moving the edge opposite the fixed one: RIGHT, or a
                        // right edge being dragged (taken from WParam), keeps left fixed and pushes
                        // right, every other side keeps right fixed and pulls left. Example: left
                        // 100, right 150, minimum width 200 on a LEFT form gives left = 150 - 200 = -50.
                        if (sizingRect.right - sizingRect.left < _minSizeEX.Width)
                        {
                                                        
                            if (_sizeSide == SizeSide.RIGHT || m.WParam.ToInt32() == User32.WMSZ_RIGHT
                                || m.WParam.ToInt32() == User32.WMSZ_TOPRIGHT || m.WParam.ToInt32() == User32.WMSZ_BOTTOMRIGHT)
                            {
                                sizingRect.right = sizingRect.left + _minSizeEX.Width;
                            }
                            else
                            {
                                sizingRect.left = sizingRect.right - _minSizeEX.Width;
                            }



                        }

                        // Height grows downward only when the drag is on a bottom edge or corner;
                        // every other drag moves the top up to reach the minimum.
                        if (sizingRect.bottom - sizingRect.top < _minSizeEX.Height)
                        {
                            if (m.WParam.ToInt32() == User32.WMSZ_BOTTOM || m.WParam.ToInt32() == User32.WMSZ_BOTTOMLEFT
                                || m.WParam.ToInt32() == User32.WMSZ_BOTTOMRIGHT)
                                sizingRect.bottom = sizingRect.top + _minSizeEX.Height;
                            else
                                sizingRect.top = sizingRect.bottom - _minSizeEX.Height;
                        }

                        // Writing the adjusted rectangle back and setting a result of 1 tells the
                        // system the rectangle was changed; the base handler is skipped in this
                        // case.
                        Kernel32.RtlMoveMemory(m.LParam, ref sizingRect,
                        Marshal.SizeOf(sizingRect));
                        m.Result = new IntPtr(1);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Repainting only on a change matters because hit tests arrive on every mouse move over
        /// the window.
        /// </summary>
        private void MouseOverClose(bool p)
        {
            if (p != _mouseOverClose)
            {
                _mouseOverClose = p;
                Refresh();
            }
        }

        #endregion









    }
}
