/*
 * Converts PointF to Point by truncating toward zero; for example, (2.7, -1.5) becomes (2, -1).
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.Extensions
{

    public static class PointExtensions
    {
        public static Point ToPoint(this PointF point)
        {
            return new Point((int)point.X, (int)point.Y);
        }
    }

}
