using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class GraphicsPathExtensions
    {
        /// <summary>
        /// Adds a closed rectangle with rounded corners to the path. The radius is cut down to half
        /// the shorter side, so a small rectangle still gets a valid outline.
        /// </summary>
        public static void AddRoundRectangle(this GraphicsPath path, float x, float y, float width, float height, float radius)
        {
            var r = System.Math.Min(radius, System.Math.Min(width, height) / 2f);
            if (r <= 0f)
            {
                path.AddRectangle(new RectangleF(x, y, width, height));
                return;
            }

            var d = r * 2f;
            path.StartFigure();
            path.AddArc(x, y, d, d, 180f, 90f);
            path.AddArc(x + width - d, y, d, d, 270f, 90f);
            path.AddArc(x + width - d, y + height - d, d, d, 0f, 90f);
            path.AddArc(x, y + height - d, d, d, 90f, 90f);
            path.CloseFigure();
        }

        public static void AddRoundRectangle(this GraphicsPath path, RectangleF rect, float radius)
        {
            path.AddRoundRectangle(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }

        public static void AddRoundRectangle(this GraphicsPath path, PointF location, SizeF size, float radius)
        {
            path.AddRoundRectangle(location.X, location.Y, size.Width, size.Height, radius);
        }
    }
}
