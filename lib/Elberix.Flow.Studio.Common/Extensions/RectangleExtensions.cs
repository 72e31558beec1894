/*
 * Reference points on a RectangleF, used for placing drawn elements: the centre and the middle of
 * the bottom edge.
 */
using System.Drawing;

namespace Elberix.Flow.Studio.Common.Extensions
{
    public static partial class RectangleExtensions
    {
        public static PointF CenterPoint(this RectangleF rect)
        {
            // For X=10, Y=20, Width=100, Height=40 this gives (60, 40); float division keeps the
            // half of an odd size.
            return new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
        }

        /// <summary>
        /// The middle of the bottom edge.
        /// </summary>
        public static PointF BottomCenterPoint(this RectangleF rect)
        {
            return new PointF(rect.X + rect.Width / 2f, rect.Bottom);
        }
    }
}
