/*
 * Leftmost phase: its start is fixed at int.MinValue, so moving or expanding only shifts its right
 * edge, and Expand never refuses a change.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class LeftSwimlanePhase : SwimlanePhase
    {
        public LeftSwimlanePhase(float endX)
        {
            StartX = int.MinValue;
            EndX = endX;
        }

        protected override RectangleF RectangleForRender(Graphics g)
        {
            // The phase begins at the visible left edge; e.g. clip X 100 and EndX 350 give width
            // 250.
            var width = EndX - g.ClipBounds.X;
            return new RectangleF(g.ClipBounds.X, g.ClipBounds.Y, width, g.ClipBounds.Height);
        }

        public override void Move(float delta)
        {
            EndX += delta;
        }

        public override bool Expand(float deltaY)
        {
            Move(deltaY);
            return true;
        }
    }
}
