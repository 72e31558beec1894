/*
 * Phase between two neighbours. Move shifts both edges together. Expand moves only the right edge,
 * and it refuses a change that would leave the phase too narrow or put its edge over an item
 * inside it.
 */
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class MidleSwimlanePhase : SwimlanePhase
    {
        public MidleSwimlanePhase(float startX, float endX)
        {
            StartX = startX;
            EndX = endX;
        }

        protected override RectangleF RectangleForRender(Graphics g)
        {
            var width = EndX - StartX;
            return new RectangleF(StartX, g.ClipBounds.Y, width, g.ClipBounds.Height);
        }

        public override void Move(float delta)
        {
            StartX += delta;
            EndX += delta;
        }
        
        
        public override bool Expand(float delta)
        {
            // Returning false leaves EndX unchanged, so the caller can tell the resize was
            // rejected.
            if (ExpandedPhaseCoverBoundedItems(delta))
            {
                return false;
            }
            
            if (ExpandedPhaseWidthIsLessThenMinimum(delta))
            {
                return false;
            }

            EndX += delta;
            return true;
        }
        
        private bool ExpandedPhaseWidthIsLessThenMinimum(float delta)
        {
            // Rejects widths under 110; e.g. StartX 0, EndX 200 and delta -95 give 105, so the
            // change is refused.
            return EndX + delta - StartX < 110f;
        }
        
        private bool ExpandedPhaseCoverBoundedItems(float delta)
        {
            if (!BoundedItems.Any())
            {
                return false;
            }
            // Right edge of the farthest-reaching item whose center lies in this phase.
            var maxItemXPosition = BoundedItems.Select(i => i.X + i.Width).Max();
            var doesItemCoverBoundedItem = EndX + delta <= maxItemXPosition;
            return doesItemCoverBoundedItem;
        }
        
    }
}
