/*
 * Draws text clipped to a rectangle's width, cutting characters from the end and adding a suffix
 * when the full text is too wide.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Extensions
{
    public static class GraphicsExtensions
    {
        public static void DrawTruncatedString(
            this Graphics graphics,
            string text,
            string suffixWith,
            Rectangle bounds,
            Color color,
            Font font,
            StringFormat stringFormat
        )
        {
            var truncatedString = text;
            var isTruncated = false;
            // Drops one trailing character per measurement until the text plus the suffix fits; if
            // nothing fits, the text empties and only the suffix is drawn.
            while (truncatedString.Length > 0 && graphics.MeasureString(truncatedString + suffixWith, font).Width > bounds.Width)
            {
                truncatedString = truncatedString.Substring(0, truncatedString.Length - 1);
                isTruncated = true;
            }

            // Text that already fits is drawn without the suffix.
            if (isTruncated)
            {
                truncatedString = $"{truncatedString}{suffixWith}";
            }

            using (var brush = new SolidBrush(color))
            {
                graphics.DrawString(
                    truncatedString,
                    font,
                    brush,
                    new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height),
                    stringFormat
                );
            }
        }
    }
}
