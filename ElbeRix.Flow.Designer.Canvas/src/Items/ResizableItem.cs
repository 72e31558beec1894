/*
 * Draws a rectangle with four corner handles and resizes it by dragging one handle while the
 * opposite corner stays fixed, never going below MinSize. ResizePoints holds the handles (0
 * top-left, 1 bottom-left, 2 top-right, 3 bottom-right) and is rebuilt by UpdateResizePoints after
 * every move, resize or ResizeItem call. HitTest also tracks handles: it sets ActivePoint from
 * ResizePointHitTest, and RenderResizePoints draws that handle enlarged. Handles are drawn and hit
 * only while the canvas is in edit mode.
 */
using System.Linq;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public class ResizableItem : BoundedItem
    {
        #region Private fields
        private readonly bool _isRectangular;
        /// <summary>
        /// Index into ResizePoints of the handle under the pointer or being dragged; -1 means none.
        /// </summary>
        private int _activePoint;
        private readonly static Color LINE_COLOR = Color.Gray;

        private readonly static Color RESIZE_POINT_FILL_COLOR = Color.White;
        private readonly static Color RESIZE_POINT_LINE_COLOR = Color.Black;
        private const float SMALL_RESIZE_POINT_SIZE = 8;
        private const float LARGE_RESIZE_POINT_SIZE = 12;

        #endregion

        #region Public properties
        /// <summary>
        /// Unset, it is SizeF.Empty, so clamping then allows a zero width or height.
        /// </summary>
        public virtual SizeF MinSize
        {
            get;
            set;
        }

        public PointF[] ResizePoints
        {
            get;
            set;
        }

        public override bool IsRectangular
        {
            get
            {
                return _isRectangular;
            }
        }

        /// <summary>
        /// Accepts -1 or a valid index and throws IndexOutOfRangeException otherwise; the check
        /// reads ResizePoints, so the handles must be populated before any value is set.
        /// </summary>
        public int ActivePoint
        {
            get
            {
                return _activePoint;
            }
            set
            {
                if (value < ResizePoints.Count() && value >= -1)
                {
                    _activePoint = value;
                }
                else
                {
                    throw new IndexOutOfRangeException("Invalid value for active point");
                }

            }
        }

        public override bool AutoAlign
        {
            get
            {
                return false;
            }
        }

        public float SmallResizePoint
        {
            get
            {
                return SMALL_RESIZE_POINT_SIZE;
            }
        }

        public float LargeresizePoint
        {
            get
            {
                return LARGE_RESIZE_POINT_SIZE;
            }
        }
        #endregion

        #region Constructors
        public ResizableItem() : this(true) { }

        /// <summary>
        /// Per-instance fill, overwritten by each Render call according to the render state.
        /// </summary>
        private Color _fillColor = Color.GhostWhite;

        /// <summary>
        /// Only rectangles are supported; passing false throws NotImplementedException.
        /// </summary>
        public ResizableItem(bool isRectangular)
        {
            _activePoint = -1;

            if (isRectangular)
            {
                _isRectangular = isRectangular;
            }
            else
            {
                throw new NotImplementedException("Other shapes than rectangles have not yet been implemented");
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sets ActivePoint first, so an invalid handle index throws before anything changes. Each
        /// case takes the diagonally opposite handle as the fixed corner; an edge follows the
        /// pointer only while the result stays larger than MinSize, else it is placed exactly
        /// MinSize from that corner. For handle 0 with opposite (200, 150) and MinSize 50 x 30,
        /// dragging to (100, 100) gives X 100, Width 100, Y 100, Height 50; dragging to (180, 140)
        /// clamps to X 150, Width 50, Y 120, Height 30.
        /// </summary>
        public virtual void ResizeItem(PointF resizePoint, int activePoint)
        {
            ActivePoint = activePoint;

            if (_isRectangular && ActivePoint != -1)
            {
                // PointF is a struct, so this copy stays fixed even if ResizePoints is rebuilt
                // while X, Y, Width or Height change.
                PointF oppositePoint;

                switch (ActivePoint)
                {
                    case 0:

                        oppositePoint = this.ResizePoints[3];

                        if (resizePoint.X < oppositePoint.X - this.MinSize.Width)
                        {
                            X = resizePoint.X;
                            Width = oppositePoint.X - resizePoint.X;
                        }
                        else
                        {
                            X = oppositePoint.X - this.MinSize.Width;
                            Width = MinSize.Width;
                        }

                        if (resizePoint.Y < oppositePoint.Y - this.MinSize.Height)
                        {
                            Y = resizePoint.Y;
                            Height = oppositePoint.Y - resizePoint.Y;
                        }
                        else
                        {
                            Y = oppositePoint.Y - this.MinSize.Height;
                            Height = MinSize.Height;
                        }


                        break;

                    // Bottom-left handle: the top edge is the fixed corner's Y, which already
                    // equals Y, so only Height changes vertically.
                    case 1:

                        oppositePoint = this.ResizePoints[2];

                        if (resizePoint.X < oppositePoint.X - this.MinSize.Width)
                        {
                            X = resizePoint.X;
                            Width = oppositePoint.X - resizePoint.X;
                        }
                        else
                        {
                            X = oppositePoint.X - this.MinSize.Width;
                            Width = MinSize.Width;
                        }

                        if (resizePoint.Y > oppositePoint.Y + this.MinSize.Height)
                        {
                            Height = resizePoint.Y - oppositePoint.Y;
                        }
                        else
                        {
                            Height = MinSize.Height;
                        }

                        break;

                    // Top-right handle: the left edge stays at X, so only Width changes
                    // horizontally.
                    case 2:

                        oppositePoint = this.ResizePoints[1];

                        if (resizePoint.X > oppositePoint.X + this.MinSize.Width)
                        {
                            Width = resizePoint.X - oppositePoint.X;
                        }
                        else
                        {
                            Width = MinSize.Width;
                        }

                        if (resizePoint.Y < oppositePoint.Y - this.MinSize.Height)
                        {
                            Y = resizePoint.Y;
                            Height = oppositePoint.Y - resizePoint.Y;
                        }
                        else
                        {
                            Y = oppositePoint.Y - this.MinSize.Height;
                            Height = MinSize.Height;
                        }


                        break;

                    // Bottom-right handle: X and Y stay and only Width and Height change.
                    case 3:

                        oppositePoint = this.ResizePoints[0];

                        if (resizePoint.X > oppositePoint.X + this.MinSize.Width)
                        {
                            Width = resizePoint.X - oppositePoint.X;
                        }
                        else
                        {
                            Width = MinSize.Width;
                        }

                        if (resizePoint.Y > oppositePoint.Y + this.MinSize.Height)
                        {
                            Height = resizePoint.Y - oppositePoint.Y;
                        }
                        else
                        {
                            Height = MinSize.Height;
                        }


                        break;
                }

                // Rebuilds the handles from the new bounds so the next drag measures from the
                // current opposite corner.
                UpdateResizePoints();
            }
        }

        public void ClearActivePoint()
        {
            ActivePoint = -1;
        }

        /// <summary>
        /// A state not listed keeps the fill from the previous call; Selected and Resizing share
        /// one fill, and Disabled looks like Default.
        /// </summary>
        public override void Render(Graphics g, CanvasItem.RenderState state, bool renderAsImage)
        {
            switch (state)
            {
                case CanvasItem.RenderState.Hover:
                    _fillColor = Color.LightGray;
                    break;
                case CanvasItem.RenderState.Selected:
                case CanvasItem.RenderState.Resizing:
                    _fillColor = Color.LightBlue;
                    break;
                case CanvasItem.RenderState.Disabled:
                case CanvasItem.RenderState.Default:
                    _fillColor = Color.GhostWhite;
                    break;
            }

            using (SolidBrush backgroundBrush = new SolidBrush(_fillColor))
            {
                g.FillRectangle(backgroundBrush, X, Y, Width, Height);
            }

            using (var lineBrush = new SolidBrush(LINE_COLOR))
            using (var pen = new Pen(lineBrush, 1))
            {
                g.DrawRectangle(pen, X, Y, Width, Height);
            }
        }

        /// <summary>
        /// Each handle is a square centred on its point, 12 units for the active handle and 8 for
        /// the rest; nothing is drawn outside edit mode.
        /// </summary>
        public void RenderResizePoints(Graphics g)
        {
            if (Canvas.InEditMode)
            {
                for (int i = 0; i < ResizePoints.Length; ++i)
                {
                    float resizePointSize = ActivePoint == i ? LARGE_RESIZE_POINT_SIZE : SMALL_RESIZE_POINT_SIZE;

                    SolidBrush Pcolor = new SolidBrush(RESIZE_POINT_FILL_COLOR);
                    Pen Pborder = new Pen(RESIZE_POINT_LINE_COLOR, 1);

                    g.FillRectangle(Pcolor, ResizePoints[i].X - resizePointSize / 2, ResizePoints[i].Y - resizePointSize / 2, resizePointSize, resizePointSize);
                    g.DrawRectangle(Pborder, ResizePoints[i].X - resizePointSize / 2, ResizePoints[i].Y - resizePointSize / 2, resizePointSize, resizePointSize);

                    Pcolor.Dispose();
                    Pborder.Dispose();
                }
            }
        }
        #endregion

        #region Protected methods
        protected override void OnItemMoved(object sender, EventArgs args)
        {
            UpdateResizePoints();
            base.OnItemMoved(sender, args);
        }

        protected override void OnItemResized(object sender, EventArgs args)
        {
            UpdateResizePoints();
            base.OnItemResized(sender, args);
        }

        /// <summary>
        /// Replaces the array rather than editing it; for a 100 x 40 item at (10, 20) the handles
        /// are (10, 20), (10, 60), (110, 20) and (110, 60).
        /// </summary>
        public void UpdateResizePoints()
        {
            if (_isRectangular)
            {
                ResizePoints = new PointF[4];
                ResizePoints[0] = new PointF(X, Y);
                ResizePoints[1] = new PointF(X, Y + Height);
                ResizePoints[2] = new PointF(X + Width, Y);
                ResizePoints[3] = new PointF(X + Width, Y + Height);
            }
        }
        #endregion

        /// <summary>
        /// Besides answering the hit, this sets ActivePoint, so the handle under the pointer is
        /// enlarged on the next RenderResizePoints.
        /// </summary>
        public override bool HitTest(PointF point)
        {
            if (!Clickable)
            {
                return false;
            }

            if (IsRectangular)
            {
                // The hit box grows by half a large handle on every side so handles reaching past
                // the bounds still count: an item at (100, 100) sized 50 x 30 is hit from (94, 94)
                // to (156, 136).
                PointF realRectPoint1 = new PointF(X - LARGE_RESIZE_POINT_SIZE/2, Y - LARGE_RESIZE_POINT_SIZE/2);
                SizeF realSize = new SizeF(Size.Width + LARGE_RESIZE_POINT_SIZE, Size.Height + LARGE_RESIZE_POINT_SIZE);
                RectangleF hitBoxPoints =  new RectangleF(realRectPoint1, realSize);

                ActivePoint = ResizePointHitTest(point);

                return hitBoxPoints.Contains(point);
            }
            else
            {
                return Outline.IsVisible(point);
            }
        }

        /// <summary>
        /// Returns the first handle whose 12-unit square contains the point, so where squares
        /// overlap on small items the lower index wins; outside edit mode it always returns -1.
        /// </summary>
        public int ResizePointHitTest(PointF point)
        {
            if (Canvas.InEditMode)
            {
                for (int i = 0; i < ResizePoints.Length; ++i)
                {
                    if (new RectangleF(ResizePoints[i].X - LARGE_RESIZE_POINT_SIZE/2, ResizePoints[i].Y - LARGE_RESIZE_POINT_SIZE/2,
                        LARGE_RESIZE_POINT_SIZE, LARGE_RESIZE_POINT_SIZE).Contains(point))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }
    }
}
