/*
 * Thin horizontal line marking the bottom of a swimlane, which can also be hit-tested. The lane
 * calls the internal Render with its rectangle and scale. That call stores SplitterRect for hit
 * testing and draws the line. PDF export draws the same line, with its position clamped to the
 * visible page.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Util;
using PdfSharp.Drawing;
using System;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public sealed class SwimlaneSplitter : CanvasItem
    {
        public Swimlane Swimlane { get; }

        public RectangleF SplitterRect { get; set; } = Rectangle.Empty;

        public const int SPLITTER_HEIGHT = 1;

        public SwimlaneSplitter(Swimlane swimlane)
        {
            Swimlane = swimlane;
        }

        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            using (var brush = new SolidBrush(Color.FromArgb(50, 0, 0, 0)))
            using (var pen = new Pen(brush, 1))
            {
                // The line sits at the lane end, clamped to the page bottom, so a lane running
                // past the page has its line drawn at the page edge.
                var top = Math.Max(Swimlane.StartY, g.Graphics.VisibleClipBounds.Y);
                var height = Math.Min(Swimlane.EndY, (float)g.PageSize.Height + g.Graphics.VisibleClipBounds.Y) - top;

                g.DrawLine(pen, g.Graphics.VisibleClipBounds.Left, top + height, g.PageSize.Width + g.Graphics.VisibleClipBounds.X, top + height);
            }
        }

        // The splitter is drawn by its lane (Render with the lane rectangle), not as a canvas item.
        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
        }

        public override bool HitTest(PointF point)
        {
            RectangleF splitter = SplitterRect.Clone();
            // Works on a copy, growing it 2 units up and down, so the hit area is 4 units taller
            // than the stored rectangle.
            splitter.Inflate(0, 2);
            return splitter.Contains(point);
        }


        internal void Render(Graphics graphics, RectangleF swimLaneRectangle, float viewScale)
        {
            // Dividing by viewScale keeps the line one pixel thick on screen; e.g. at scale 2 it
            // is 0.5 world units.
            SplitterRect = new RectangleF(graphics.ClipBounds.Left,
                                          swimLaneRectangle.Y + swimLaneRectangle.Height - SPLITTER_HEIGHT + 1,
                                          graphics.ClipBounds.Width,
                                          SPLITTER_HEIGHT / viewScale);

            using (var brush = new SolidBrush(Color.FromArgb(50, 0, 0, 0)))
            using (var pen = new Pen(brush, SPLITTER_HEIGHT / viewScale))
            {
                graphics.DrawLine(pen, SplitterRect.Left, SplitterRect.Top, SplitterRect.Right, SplitterRect.Top);
            }
        }
    }
}
