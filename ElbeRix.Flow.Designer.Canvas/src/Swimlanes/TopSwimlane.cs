/*
 * Topmost swimlane: its start is fixed at int.MinValue, so Move shifts only its bottom edge.
 * Expand refuses any change that would put that edge at or above the lowest bottom of the lane's
 * bounded items.
 */
using System.Drawing;
using System.Linq;
using Elberix.Flow.Studio.Common.Extensions;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class TopSwimlane : Swimlane
    {
        public TopSwimlane(float endY, SwimlaneButton button, Color backColor, SwimlaneMode swimlaneMode) : base(button, backColor)
        {
            StartY = int.MinValue;
            EndY = endY;
            SwimlaneMode = swimlaneMode;
        }

        protected override RectangleF RectangleForRender(Graphics g, bool renderAsImage, float picStartY, float picHeight)
        {
            var height = EndY - g.ClipBounds.Y;
            var y = g.ClipBounds.Y;

            // When rendering to an image, the lane starts at the picture top rather than the clip
            // top.
            if (renderAsImage)
            {
                var picHeight1 = EndY - picStartY;
                return new RectangleF(g.ClipBounds.Left, picStartY, g.ClipBounds.Width, picHeight1);
            }

            return new RectangleF(g.ClipBounds.Left, y, g.ClipBounds.Width, height);
        }

        public override void Move(float deltaY)
        {
            EndY += deltaY;
        }

        public override bool Expand(float deltaY)
        {
            if (ExpandedSwimLineCoverBoundedItems(deltaY))
            {
                return false;
            }

            Move(deltaY);
            return true;
        }
        
        private bool ExpandedSwimLineCoverBoundedItems(float deltaY)
        {
            if (!BoundedItems.Any())
            {
                return false;
            }
            // Lowest item bottom; e.g. items ending at 120 and 180 block any new EndY of 180 or
            // less.
            var maxItemYPosition = BoundedItems.Select(i => i.Location.Y + i.Height).Max();
            var doesItemCoverBoundedItem = EndY + deltaY <= maxItemYPosition;
            return doesItemCoverBoundedItem;
        }
    }
}
