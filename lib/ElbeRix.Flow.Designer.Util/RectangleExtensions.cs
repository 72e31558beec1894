using System.Drawing;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class RectangleExtensions
    {
        /// <summary>
        /// A copy of the rectangle, to change without touching the original.
        /// </summary>
        public static RectangleF Clone(this RectangleF rect)
        {
            return new RectangleF(rect.Location, rect.Size);
        }
    }
}
