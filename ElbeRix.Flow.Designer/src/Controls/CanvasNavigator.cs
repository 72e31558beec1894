/*
 * Draws a miniature of an ObjectCanvas and lets the user pan that canvas by dragging across the
 * miniature. SetCanvas subscribes to the canvas's BecameDirty and Invalidated events so that each
 * one repaints the miniature, and Clear detaches them. Each paint fits a view rectangle around the
 * items' points, adding margins and growing it to at least the canvas size. It derives the scale
 * from that rectangle, draws swimlanes, arrows and images at that scale, and outlines the canvas's
 * current view in red. Mouse dragging reuses the scale from the last paint to turn pixel moves
 * into changes of ViewLeft and ViewTop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Framework.DotNet.Extensions;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// This custom control is used to visualize other controls by displaying
    /// a smaller copy of the reference control.
    /// </summary>
    public partial class CanvasNavigator : UserControl
    {
        /// <summary>
        /// Padding in item units added on every side of the item bounds before fitting.
        /// </summary>
        private const float VIEWMARGIN = 100;

        private ObjectCanvas canvas;

        /// <summary>
        /// Miniature pixels per item unit; set by each paint and read while dragging.
        /// </summary>
        private float scale = 0;
        private RectangleF canvasBoundRect;

        // Mouse drag stuff
        private bool mouseDraging = false;
        /// <summary>
        /// Last mouse position during a drag; each move pans by the offset from it.
        /// </summary>
        private Point mouseLocation;


        /// <summary>
        /// Initializes a new instance of the CanvasNavigator class.
        /// </summary>
        public CanvasNavigator()
        {
            this.InitializeComponent();

            // Set styles to be able to draw without flickering
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // This cursor is indicating that the user is able to drag the viewport
            this.Cursor = StateDragCoordinateSystem.Cursors.OpenHand;

            // The fit depends on the client size, so a resize must repaint.
            this.Resize += (s, e) =>
            {
                this.Invalidate();
            };
        }

        /// <summary>
        /// Sets the canvas to be visualized by this CanvasNavigator.
        /// </summary>
        /// <param name="canvas">The new reference canvas</param>
        public void SetCanvas(ObjectCanvas canvas)
        {
            // Detaches from any previous canvas first so that its events no longer repaint this
            // control.
            this.Clear();

            this.canvas = canvas;
            this.canvas.BecameDirty += this.ObjectCanvas_Invalidated;
            this.canvas.Invalidated += this.ObjectCanvas_Invalidated;
        }

        public void Clear()
        {
            if (this.canvas != null)
            {
                this.canvas.BecameDirty -= this.ObjectCanvas_Invalidated;
                this.canvas.Invalidated -= this.ObjectCanvas_Invalidated;
            }

            this.canvas = null;
            this.Invalidate();
        }

        private void ObjectCanvas_Invalidated(object sender, EventArgs args)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Only ImageItem centers and SequenceArrow points count toward the bounds; other items
        /// yield nothing.
        /// </summary>
        private IEnumerable<PointF> GetAllPoints(CanvasItem item)
        {
            if (item is ImageItem)
            {
                yield return (item as ImageItem).Center;
            }

            if (item is SequenceArrow)
            {
                foreach (var point in (item as SequenceArrow).Points)
                {
                    yield return point;
                }
            }
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        /// <param name="e">The event data</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.canvas == null)
            {
                return;
            }

            // Start dragging, if not already
            if (!this.mouseDraging && e.Button.HasFlag(MouseButtons.Left))
            {
                // Dragging starts on the first move with the left button held, not on mouse down.
                // mouseLocation is set to the current point, so that first move pans by zero.
                this.mouseDraging = true;
                this.mouseLocation = e.Location;

                this.Cursor = StateDragCoordinateSystem.Cursors.ClosedHand;
            }

            // Stop dragging, if necessary
            if (this.mouseDraging && !e.Button.HasFlag(MouseButtons.Left))
            {
                this.mouseDraging = false;

                this.Cursor = StateDragCoordinateSystem.Cursors.OpenHand;
            }

            if (mouseDraging)
            {
                // The mouse offset divided by the miniature scale gives item units, and
                // multiplying by ViewScale gives view units. Dragging 10 pixels right at scale 0.2
                // and ViewScale 1 raises ViewLeft by 50, so the red view rectangle moves 10 pixels
                // right with the mouse.
                float viewX = (mouseLocation.X - e.Location.X) * canvas.ViewScale * (1 / scale);
                float viewY = (mouseLocation.Y - e.Location.Y) * canvas.ViewScale * (1 / scale);

                this.canvas.ViewLeft -= viewX;
                this.canvas.ViewTop -= viewY;

                this.mouseLocation = e.Location;

                this.canvas.Invalidate();
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);

            if (this.canvas == null)
            {
                return;
            }

            e.Graphics.Clear(this.canvas.BackColor);

            // Works on a copy of the item list for this paint.
            List<CanvasItem> renderItems = new List<CanvasItem>(this.canvas.Items);
            var allPoints = renderItems.ToArray().SelectMany(i => this.GetAllPoints(i)).ToArray();

            // With no points, DefaultIfEmpty supplies (0,0), so the bounds start at the origin.
            // Width and height are clamped to at least 1 so the divisions below stay finite.
            this.canvasBoundRect.X = allPoints.DefaultIfEmpty().Min(p => p.X);
            this.canvasBoundRect.Y = allPoints.DefaultIfEmpty().Min(p => p.Y);
            this.canvasBoundRect.Width = Math.Max(1, allPoints.DefaultIfEmpty().Max(p => p.X) - this.canvasBoundRect.X);
            this.canvasBoundRect.Height = Math.Max(1, allPoints.DefaultIfEmpty().Max(p => p.Y) - this.canvasBoundRect.Y);

            RectangleF visibleBounds = this.canvasBoundRect;

            float scaleWidth = this.ClientRectangle.Width / visibleBounds.Width;
            float scaleHeight = this.ClientRectangle.Height / visibleBounds.Height;

            visibleBounds.Inflate(
                visibleBounds.Width * scaleWidth - this.ClientRectangle.Width,
                visibleBounds.Height * scaleHeight - this.ClientRectangle.Height);

            // Inflate grows both sides, so the 100-unit margin adds 200 to width and height.
            visibleBounds.Inflate(VIEWMARGIN, VIEWMARGIN);
            // If the rectangle is still narrower or shorter than the canvas, it grows by the
            // shortfall on each side. Example: items spanning 0 to 300 become -100 to 400 (width
            // 500); with a canvas 800 wide, it grows by 300 per side to -400 to 700 (width 1100).
            visibleBounds.Inflate(
                visibleBounds.Width > this.canvas.Width ? 0 : this.canvas.Width - visibleBounds.Width,
                visibleBounds.Height > this.canvas.Height ? 0 : this.canvas.Height - visibleBounds.Height);

            // The smaller ratio fits the whole rectangle into the client area; a 220-pixel-wide
            // client with the width-1100 example gives 0.2 if the height allows it.
            this.scale = Math.Min(
                this.ClientRectangle.Width / visibleBounds.Width,
                this.ClientRectangle.Height / visibleBounds.Height);

            // Shifts the origin so the rectangle's top-left corner lands at the control's
            // top-left, and items then draw at their scaled positions.
            e.Graphics.TranslateTransform(-(visibleBounds.X * this.scale), -(visibleBounds.Y * this.scale));

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Draw order sets the layering: swimlane backgrounds, then arrows, then images, with
            // the view rectangle on top.
            foreach (var swimline in this.canvas.SwimlaneContainer.Swimlanes)
            {
                swimline.RenderBackgroundAsMiniature(e.Graphics, this.scale);
            }

            foreach (var arrow in renderItems.OfType<ArrowItem>())
            {
                arrow.RenderAsMiniature(e.Graphics, this.scale);
            }


            foreach (var image in renderItems.OfType<ImageItem>())
            {
                image.RenderAsMiniature(e.Graphics, this.scale);
            }

            ElbeRix.Flow.Designer.Controls.CanvasNavigator.DrawViewPlane(e.Graphics, this.canvas, this.scale);

            base.OnPaint(e);
        }

        /// <summary>
        /// Converts the canvas's view position and size to item units by dividing by ViewScale,
        /// then to miniature pixels by multiplying by the scale. The result is drawn as a
        /// translucent white fill with a red outline.
        /// </summary>
        private static void DrawViewPlane(Graphics g, ObjectCanvas objCanvas, float scale)
        {
            using (SolidBrush whiteBrush = new SolidBrush(Color.FromArgb(100, Color.White)))
            using (Pen redPen = new Pen(Brushes.Red, 2))
            {
                RectangleF bounds = new RectangleF(
                    objCanvas.ViewLeft * (1 / objCanvas.ViewScale) * scale,
                    objCanvas.ViewTop * (1 / objCanvas.ViewScale) * scale,
                    objCanvas.Width * (1 / objCanvas.ViewScale) * scale,
                    objCanvas.Height * (1 / objCanvas.ViewScale) * scale);

                g.FillRectangle(whiteBrush, bounds);
                g.DrawRectangle(redPen, Rectangle.Round(bounds));
            }
        }
    }
}
