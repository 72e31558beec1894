/*
 * Marks the right edge of one phase as a thin hit area. The phase calls the internal Render with
 * its rectangle, which places and draws a strip SPLITTER_WIDTH wide from that edge over the clip
 * height. HitTest checks points against the strip kept from the last draw.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public sealed class SwimlanePhaseSplitter : CanvasItem
    {
        public SwimlanePhase SwimlanePhase { get; }
        /// <summary>
        /// This stays empty until the first internal Render, so HitTest fails before then.
        /// </summary>
        public RectangleF SplitterRect { get; set; } = Rectangle.Empty;
        private const int SPLITTER_WIDTH = 2;

        public SwimlanePhaseSplitter(SwimlanePhase phase)
        {
            SwimlanePhase = phase;
        }

        // The splitter is drawn by its phase (Render with the phase rectangle), not as a canvas item.
        public override void Render(Graphics graphics, RenderState state, bool renderAsImage)
        {
        }

        /// <summary>
        /// PDF export and miniatures do not draw the splitter either.
        /// </summary>
        public override void RenderAsPdf(PdfSharp.Drawing.XGraphics g, RenderState state, bool printFriendly)
        {
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
        }

        public override bool HitTest(PointF point)
        {
            return this.SplitterRect.Contains(point);
        }

        internal void Render(Graphics graphics, RectangleF swimLanePhaseRectangle)
        {
            // The strip starts at the phase's right edge, Left plus Width, and covers the clip
            // region's vertical extent, so the hit area follows the last clip it was drawn with.
            SplitterRect = new RectangleF(swimLanePhaseRectangle.Left + swimLanePhaseRectangle.Width,
                graphics.ClipBounds.Y,
                SPLITTER_WIDTH, 
                graphics.ClipBounds.Height);

            // The colour is black at alpha 25 of 255, drawn as an outline with a pen as wide as
            // the strip.
            using (var fillBrush = new SolidBrush(Color.FromArgb(25, Color.Black)))
            using (var borderPen = new Pen(fillBrush, SPLITTER_WIDTH))
            {
                graphics.DrawRectangle(borderPen, SplitterRect.X, SplitterRect.Y, SplitterRect.Width, SplitterRect.Height);
            }
        }
    }
}
