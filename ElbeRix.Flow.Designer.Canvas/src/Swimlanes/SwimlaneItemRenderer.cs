/*
 * Draws the plus buttons for adding lanes in screen pixels and returns each button's rectangle
 * mapped back into workspace coordinates for hit testing. Both images load once, from embedded
 * resources, when the class is first used. In the edge methods the local x holds the vertical
 * position and is passed as DrawButton's y, while the local y is the horizontal offset.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public static class SwimlaneItemRenderer
    {
        public static readonly Image PlusImage = Image.FromStream(typeof(SwimlaneItemRenderer).Assembly.GetManifestResourceStream("ElbeRix.Flow.Designer.Canvas.Resources.icon-add-swimlane.png"));
        public static readonly Image PlusImageHover = Image.FromStream(typeof(SwimlaneItemRenderer).Assembly.GetManifestResourceStream("ElbeRix.Flow.Designer.Canvas.Resources.icon-add-swimlane-hover.png"));

        /// <summary>
        /// Starts at the top of the view. It returns an empty rectangle when the top lane's
        /// boundary lies within half a button height of the top, and otherwise lifts the button so
        /// its bottom edge stays half a height above the boundary. Example: height 20 and boundary
        /// at 25 give a position of -5.
        /// </summary>
        public static RectangleF RenderTopAddSwimlaneButton(TopSwimlane topSwimlane, Graphics graphics, Matrix transform, float viewScale, bool hover)
        {
            var x = 0f;
            var height = PlusImage.Height;

            if (topSwimlane != null)
            {
                var topSwimlaneEndY = new PointF[] { new PointF(0f, topSwimlane.EndY) };
                transform.TransformPoints(topSwimlaneEndY);

                if (x + height * 0.5f > topSwimlaneEndY[0].Y)
                    return RectangleF.Empty;

                var upperSpacing = x + height * 1.5f - topSwimlaneEndY[0].Y;
                x -= System.Math.Max(0f, upperSpacing);
            }

            var y = topSwimlane == null ? 0 : 30;

            return DrawButton(graphics, transform, hover, y, x, height);
        }

        /// <summary>
        /// Starts at the bottom of the view. It hides when the bottom lane's boundary is more than
        /// half a height below the button's top, and otherwise pushes the button down to half a
        /// height below the boundary. Example: canvasHeight 600, height 20 and boundary 575 move it
        /// from 580 to 585.
        /// </summary>
        public static RectangleF RenderBottomAddSwimlaneButton(BottomSwimlane bottomSwimlane, Graphics graphics, Matrix transform, float viewScale, float canvasHeight, bool hover)
        {
            var x = canvasHeight - PlusImage.Height;
            var y = 0;
            var height = PlusImage.Height;

            if (bottomSwimlane != null)
            {
                var bottomSwimlaneEndY = new[] { new PointF(0, bottomSwimlane.StartY) };
                transform.TransformPoints(bottomSwimlaneEndY);

                if (x < bottomSwimlaneEndY[0].Y - height * 0.5)
                    return RectangleF.Empty;

                if (x < bottomSwimlaneEndY[0].Y + height * 0.5)
                    x = bottomSwimlaneEndY[0].Y + height * 0.5f;

                y = 30;
            }

            return DrawButton(graphics, transform, hover, y, x, height);
        }

        public static RectangleF RenderAddSwimlaneButton(float endY, Graphics graphics, Matrix transform, bool hover)
        {
            var swimlaneEndY = new[] { new PointF(0, endY) };
            transform.TransformPoints(swimlaneEndY);
            // Centres the button vertically on the lane boundary, rounded down to a whole pixel.
            var x = (int)System.Math.Floor(swimlaneEndY[0].Y - PlusImage.Height / 2f);
            var height = PlusImage.Height;

            var y = 30;

            return DrawButton(graphics, transform, hover, y, x, height);
        }


        private static RectangleF DrawButton(Graphics graphics, Matrix transform, bool hover, float x, float y, float height)
        {
            var rect = new RectangleF(x, y, height, height);
            graphics.DrawImage(hover ? PlusImageHover : PlusImage, rect);

            // Inverting a clone leaves the caller's matrix unchanged; mapping the two corners back
            // gives the workspace rectangle used by the hover and click tests.
            var invertedTransform = transform.Clone();
            invertedTransform.Invert();
            var points = new[] { new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Bottom) };
            invertedTransform.TransformPoints(points);
            return RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
        }

    }
}
