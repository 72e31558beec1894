/*
 * Last swimlane at the bottom of the canvas. It starts at StartY and has no end, since EndY is
 * int.MaxValue, and no splitter, so resizing it only moves its start.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class BottomSwimlane : Swimlane
    {
        public override SwimlaneSplitter Splitter
        {
            get { return null; }
        }

        public BottomSwimlane(float startY, SwimlaneButton button, Color backColor, SwimlaneMode swimlaneMode)
            : base(button, backColor)
        {
            EndY = int.MaxValue;
            StartY = startY;
            SwimlaneMode = swimlaneMode;
        }

        /// <summary>
        /// On screen it fills from StartY to the bottom of the clip area; for example, clip Y 0 and
        /// height 800 with StartY 500 give a height of 300. In an exported picture it runs to
        /// picHeight instead.
        /// </summary>
        protected override RectangleF RectangleForRender(Graphics g, bool renderAsImage, float picStartY, float picHeight)
        {
            float startY;

            float drawHeight = g.ClipBounds.Height - StartY +g.ClipBounds.Y;
            startY = StartY;

            if (renderAsImage)
            {
                var height = picHeight - StartY;
                return new RectangleF(g.ClipBounds.Left, startY, g.ClipBounds.Width, height);
            }
            else
                return new RectangleF(g.ClipBounds.Left, startY, g.ClipBounds.Width, drawHeight);
        }

        public override void Move(float deltaY)
        {
            StartY += deltaY;
        }

        public override bool Expand(float deltaY)
        {
            Move(deltaY);
            return true;
        }
    }
}
