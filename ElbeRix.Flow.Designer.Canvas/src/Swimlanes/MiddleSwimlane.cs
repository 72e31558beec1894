/*
 * Swimlane with a fixed top and bottom. Move shifts both edges. Expand moves only the bottom edge,
 * and returns false without changing it when the lane would end at or above the lowest bottom edge
 * of its bounded items or become shorter than 110.
 */
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class MiddleSwimlane : Swimlane
    {
        public MiddleSwimlane(float startY, float endY, SwimlaneButton button, Color backColor, SwimlaneMode swimlaneMode)
            : base(button, backColor)
        {
            StartY = startY;
            EndY = endY;
            SwimlaneMode = swimlaneMode;
        }

        protected override RectangleF RectangleForRender(Graphics g, bool renderAsImage, float picStartY, float picHeight)
        {
            return new RectangleF(g.ClipBounds.Left, StartY, g.ClipBounds.Width, EndY - StartY);
        }

        public override void Move(float deltaY)
        {
            StartY += deltaY;
            EndY += deltaY;
        }

        /// <summary>
        /// Example with StartY 100 and EndY 300: delta -100 leaves a height of 100, below 110, so
        /// the result is false. With an item bottom at 250, delta -50 puts EndY at 250, which is
        /// refused too.
        /// </summary>
        public override bool Expand(float deltaY)
        {
            if (ExpandedSwimLineCoverBoundedItems(deltaY))
            {
                return false;
            }

            if (ExpandedSwimLineHeighIsLessThenMinimum(deltaY))
            {
                return false;
            }

            EndY += deltaY;
            return true;
        }

        private bool ExpandedSwimLineHeighIsLessThenMinimum(float deltaY)
        {
            return EndY + deltaY - StartY < 110;
        }

        private bool ExpandedSwimLineCoverBoundedItems(float deltaY)
        {
            if (!BoundedItems.Any())
            {
                return false;
            }

            var max = BoundedItems.Select(i => i.Location.Y + i.Height).Max();
            return EndY + deltaY <= max;
        }
    }
}
