/*
 * Integer helpers for centring, offsetting and converting System.Drawing rectangles and points in
 * layout code.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Extensions
{
    internal static class GeometryExtensions
    {
        /// <summary>
        /// Integer division rounds down: centring 30x10 in (0,0,100,50) gives (35,20,30,10).
        /// </summary>
        public static Rectangle CenteredIn(this Rectangle inner, Rectangle outer) => new(
            outer.Left + (outer.Width / 2 - inner.Width / 2),
            outer.Top + (outer.Height / 2 - inner.Height / 2),
            inner.Width,
            inner.Height
        );

        public static Point Center(this Size size) => new(size.Width / 2, size.Height / 2);

        public static Rectangle ToRectangle(this Size size) => new(0, 0, size.Width, size.Height);

        public static Point ToLocal(this Point point, Rectangle frame) => new(point.X - frame.Left, point.Y - frame.Top);

        /// <summary>
        /// Moves the top-left corner while keeping the right and bottom edges fixed: (10,10,100,50)
        /// with dx 5 and dy 0 becomes (15,10,95,50).
        /// </summary>
        public static Rectangle MoveOrigin(this Rectangle rect, int dx, int dy) => new(
            new Point(rect.Left + dx, rect.Top + dy),
            new Size(rect.Width - dx, rect.Height - dy)
        );

        public static Point OffsetBy(this Point point, int dx, int dy) => new(point.X + dx, point.Y + dy);
        public static Point OffsetBy(this Point point, int d) => OffsetBy(point, d, d);
    }
}
