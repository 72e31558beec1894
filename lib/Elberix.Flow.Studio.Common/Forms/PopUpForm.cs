using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Elberix.Flow.Studio.Common.Forms
{
    /// <summary>
    /// A borderless form with an arrow on one side whose tip points at <see cref="AnchorPoint"/>
    /// (screen coordinates), e.g. the button that opened it. Escape closes it.
    /// </summary>
    public class PopUpForm : Form
    {
        private const int ArrowSize = 10;

        private ArrowDirection arrowDirection = ArrowDirection.Up;

        /// <summary>
        /// Where the arrow's tip is placed when the form is shown, in screen coordinates.
        /// </summary>
        public Point AnchorPoint { get; set; }

        /// <summary>
        /// Closes the form when it loses activation (another window gets the focus).
        /// </summary>
        public bool CloseOnDeactivate { get; set; } = true;

        /// <summary>
        /// Closes the form once the mouse, having been over it, leaves it.
        /// </summary>
        public bool CloseOnMouseOutsideOfForm { get; set; } = true;

        private Timer mouseWatch;
        private bool mouseWasInside;

        /// <summary>
        /// The arrow is drawn on the side of the form the direction names: Up puts it on top,
        /// pointing up at the anchor.
        /// </summary>
        protected void InitializePopUp(ArrowDirection direction)
        {
            arrowDirection = direction;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            KeyPreview = true;
            BackColor = Color.White;
            Padding = new Padding(
                direction == ArrowDirection.Left ? ArrowSize : 0,
                direction == ArrowDirection.Up ? ArrowSize : 0,
                direction == ArrowDirection.Right ? ArrowSize : 0,
                direction == ArrowDirection.Down ? ArrowSize : 0);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Location = PlaceAtAnchor();
            Region = new Region(CreateOutline());
            mouseWatch = new Timer { Interval = 200 };
            mouseWatch.Tick += MouseWatch_Tick;
            mouseWatch.Start();
        }

        private void MouseWatch_Tick(object sender, EventArgs e)
        {
            if (!CloseOnMouseOutsideOfForm || IsDisposed)
                return;
            bool inside = Bounds.Contains(MousePosition);
            if (inside)
                mouseWasInside = true;
            else if (mouseWasInside)
                Close();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (CloseOnDeactivate && Visible)
                Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            mouseWatch?.Dispose();
            mouseWatch = null;
            base.OnFormClosed(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (IsHandleCreated)
                Region = new Region(CreateOutline());
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape && !e.Handled)
            {
                e.Handled = true;
                Close();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var outline = CreateOutline(1))
            using (var pen = new Pen(Color.FromArgb(160, 160, 160)))
            {
                e.Graphics.DrawPath(pen, outline);
            }
        }

        /// <summary>
        /// The form's location that puts the arrow's tip at the anchor, kept inside the working area
        /// of the anchor's screen.
        /// </summary>
        private Point PlaceAtAnchor()
        {
            var location = arrowDirection switch
            {
                ArrowDirection.Up => new Point(AnchorPoint.X - Width / 2, AnchorPoint.Y),
                ArrowDirection.Down => new Point(AnchorPoint.X - Width / 2, AnchorPoint.Y - Height),
                ArrowDirection.Left => new Point(AnchorPoint.X, AnchorPoint.Y - Height / 2),
                _ => new Point(AnchorPoint.X - Width, AnchorPoint.Y - Height / 2),
            };
            var area = Screen.FromPoint(AnchorPoint).WorkingArea;
            location.X = Math.Max(area.Left, Math.Min(location.X, area.Right - Width));
            location.Y = Math.Max(area.Top, Math.Min(location.Y, area.Bottom - Height));
            return location;
        }

        /// <summary>
        /// The body rectangle with the arrow on its side; the arrow sits where the anchor is, as far
        /// as the body allows. inset shrinks it for drawing the border inside the region.
        /// </summary>
        private GraphicsPath CreateOutline(int inset = 0)
        {
            var body = new Rectangle(Padding.Left, Padding.Top,
                Width - Padding.Horizontal - inset, Height - Padding.Vertical - inset);
            var tip = IsHandleCreated ? PointToClient(AnchorPoint) : new Point(Width / 2, Height / 2);
            var path = new GraphicsPath();
            int x = Math.Max(body.Left + ArrowSize, Math.Min(tip.X, body.Right - ArrowSize));
            int y = Math.Max(body.Top + ArrowSize, Math.Min(tip.Y, body.Bottom - ArrowSize));
            switch (arrowDirection)
            {
                case ArrowDirection.Up:
                    path.AddLines(new[] { new Point(body.Left, body.Top), new Point(x - ArrowSize, body.Top), new Point(x, 0), new Point(x + ArrowSize, body.Top),
                        new Point(body.Right, body.Top), new Point(body.Right, body.Bottom), new Point(body.Left, body.Bottom) });
                    break;
                case ArrowDirection.Down:
                    path.AddLines(new[] { new Point(body.Left, body.Top), new Point(body.Right, body.Top), new Point(body.Right, body.Bottom),
                        new Point(x + ArrowSize, body.Bottom), new Point(x, Height - inset), new Point(x - ArrowSize, body.Bottom), new Point(body.Left, body.Bottom) });
                    break;
                case ArrowDirection.Left:
                    path.AddLines(new[] { new Point(body.Left, body.Top), new Point(body.Right, body.Top), new Point(body.Right, body.Bottom),
                        new Point(body.Left, body.Bottom), new Point(body.Left, y + ArrowSize), new Point(0, y), new Point(body.Left, y - ArrowSize) });
                    break;
                default:
                    path.AddLines(new[] { new Point(body.Left, body.Top), new Point(body.Right, body.Top), new Point(body.Right, y - ArrowSize),
                        new Point(Width - inset, y), new Point(body.Right, y + ArrowSize), new Point(body.Right, body.Bottom), new Point(body.Left, body.Bottom) });
                    break;
            }
            path.CloseFigure();
            return path;
        }
    }
}
