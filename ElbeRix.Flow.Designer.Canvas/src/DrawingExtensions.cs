/*
 * Helpers that return a PointF shifted by another point's coordinates or by explicit x and y
 * amounts.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas
{
    public static class DrawingExtensions
    {
        public static PointF Offset(this PointF p, PointF offset)
        {
            return new PointF(p.X + offset.X, p.Y + offset.Y);
        }

        public static PointF Offset(this PointF p, float x, float y)
        {
            return new PointF(p.X + x, p.Y + y);
        }
    }
}
