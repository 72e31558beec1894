/*
 * Rightmost phase: its end is fixed at int.MaxValue, so Move and Expand only shift its left edge,
 * and Expand always succeeds.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class RightSwimlanePhase : SwimlanePhase
    {
        public RightSwimlanePhase(float startX)
        {
            StartX = startX;
            EndX = int.MaxValue;
        }

        protected override RectangleF RectangleForRender(Graphics g)
        {
            // The phase runs from StartX to the visible right edge; e.g. clip X 100, clip width
            // 800 and StartX 300 give width 600.
            var width = g.ClipBounds.Width - StartX + g.ClipBounds.X;
            return new RectangleF(StartX, g.ClipBounds.Y, width, g.ClipBounds.Height);
        }

        public override void Move(float delta)
        {
            StartX += delta;
        }

        public override bool Expand(float deltaY)
        {
            Move(deltaY);
            return true;
        }

    }
}
