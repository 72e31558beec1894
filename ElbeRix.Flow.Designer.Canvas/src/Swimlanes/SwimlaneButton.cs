/*
 * Config button drawn in a swimlane's name area. SetHitArea converts a screen rectangle into
 * workspace coordinates, and HitTest checks pointer positions against it; Swimlane uses that
 * result to track IsInHoverState and pick the hover colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class SwimlaneButton
    {
        public const int BUTTON_WIDTH = 30;
        public const int MARGIN = 5;

        private RectangleF hitArea = RectangleF.Empty;

        public Image ConfigIcon { get; set; }

        internal bool IsInHoverState { get; set; }

        public void Render(Graphics graphics, RectangleF swimlaneNameRect)
        {
            // The icon is drawn at x 5, with its top placed BUTTON_WIDTH above the bottom of the
            // name rectangle.
            graphics.DrawImage(ConfigIcon, new PointF(5, swimlaneNameRect.Bottom - BUTTON_WIDTH));
        }

        public void SetHitArea(RectangleF area, Matrix transform)
        {
            // Shrinks the area by 5 on each side, so 0,0,30,30 becomes 5,5,20,20, and then maps it
            // through the inverted transform so hit tests use workspace points.
            area.Inflate(-5, -5);

            Matrix transf = transform.Clone();
            transf.Invert();

            PointF[] pts = new[] {new PointF(area.Left, area.Top), new PointF(area.Right, area.Bottom)};
            transf.TransformPoints(pts);

            hitArea = RectangleF.FromLTRB(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
        }

        public RectangleF GetHitArea()
        {
            return hitArea;
        }

        public bool HitTest(PointF point)
        {
            return hitArea.Contains(point);
        }
    }
}
