// Stand-in for the implicit System.Drawing conversions of PDFsharp's GDI build (PDFsharp-gdi), which no
// registry serves; the Core build of PDFsharp 6.2.4 has none of them.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace PdfSharp.Drawing
{
    public static class GdiConvert
    {
        public static XColor ToXColor(this Color color) => XColor.FromArgb(color.ToArgb());

        public static XPoint ToXPoint(this PointF point) => new XPoint(point.X, point.Y);

        public static XRect ToXRect(this RectangleF rect) => new XRect(rect.X, rect.Y, rect.Width, rect.Height);

        public static XRect ToXRect(this Rectangle rect) => new XRect(rect.X, rect.Y, rect.Width, rect.Height);

        public static XSize ToXSize(this SizeF size) => new XSize(size.Width, size.Height);

        public static XMatrix ToXMatrix(this Matrix matrix)
        {
            var e = matrix.Elements;
            return new XMatrix(e[0], e[1], e[2], e[3], e[4], e[5]);
        }

        public static XPen ToXPen(this Pen pen)
        {
            var xpen = new XPen(pen.Color.ToXColor(), pen.Width);
            switch (pen.DashStyle)
            {
                case DashStyle.Dash: xpen.DashStyle = XDashStyle.Dash; break;
                case DashStyle.Dot: xpen.DashStyle = XDashStyle.Dot; break;
                case DashStyle.DashDot: xpen.DashStyle = XDashStyle.DashDot; break;
                case DashStyle.DashDotDot: xpen.DashStyle = XDashStyle.DashDotDot; break;
            }
            switch (pen.StartCap)
            {
                case LineCap.Round: xpen.LineCap = XLineCap.Round; break;
                case LineCap.Square: xpen.LineCap = XLineCap.Square; break;
            }
            return xpen;
        }

        /// <summary>
        /// Solid and linear gradient brushes carry over; any other brush paints black.
        /// </summary>
        public static XBrush ToXBrush(this Brush brush)
        {
            switch (brush)
            {
                case SolidBrush solid:
                    return new XSolidBrush(solid.Color.ToXColor());
                case LinearGradientBrush linear:
                    return new XLinearGradientBrush(linear.Rectangle.ToXRect(), linear.LinearColors[0].ToXColor(),
                        linear.LinearColors[1].ToXColor(), XLinearGradientMode.Horizontal);
                default:
                    return XBrushes.Black;
            }
        }

        /// <summary>
        /// PDFsharp's GDI build throws when it makes an XFont from a Font whose unit is not World,
        /// but this takes any unit: Pixel keeps its size, and Inch goes through SizeInPoints, so a
        /// 1-inch font becomes 72.
        /// </summary>
        public static XFont ToXFont(this Font font)
        {
            var style = XFontStyleEx.Regular;
            if (font.Bold) style |= XFontStyleEx.Bold;
            if (font.Italic) style |= XFontStyleEx.Italic;
            if (font.Underline) style |= XFontStyleEx.Underline;
            if (font.Strikeout) style |= XFontStyleEx.Strikeout;
            // World and pixel units count as points, as the page is laid out in points.
            var size = font.Unit == GraphicsUnit.World || font.Unit == GraphicsUnit.Pixel ? font.Size : font.SizeInPoints;
            return new XFont(font.FontFamily.Name, size, style);
        }

        public static XPoint[] ToXPoints(this PointF[] points) => points.Select(ToXPoint).ToArray();

        /// <summary>
        /// Builds a PDFsharp path from the points and point types of a GDI+ path.
        /// </summary>
        public static XGraphicsPath ToXGraphicsPath(PointF[] points, byte[] types, FillMode fillMode)
        {
            // The GDI build's XGraphicsPath holds a GDI+ path as it is, but here the figures are
            // rebuilt from the type bytes, and a Bezier point with fewer than two points after it
            // is drawn as a straight line.
            var path = new XGraphicsPath { FillMode = fillMode == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate };
            for (var i = 0; i < points.Length; i++)
            {
                var type = (PathPointType)(types[i] & (byte)PathPointType.PathTypeMask);
                if (type == PathPointType.Start)
                {
                    path.StartFigure();
                }
                else if (type == PathPointType.Bezier && i + 2 < points.Length)
                {
                    path.AddBezier(points[i - 1].ToXPoint(), points[i].ToXPoint(), points[i + 1].ToXPoint(), points[i + 2].ToXPoint());
                    i += 2;
                }
                else if (i > 0)
                {
                    path.AddLine(points[i - 1].ToXPoint(), points[i].ToXPoint());
                }
                if ((types[i] & (byte)PathPointType.CloseSubpath) != 0)
                {
                    path.CloseFigure();
                }
            }
            return path;
        }
    }
}
