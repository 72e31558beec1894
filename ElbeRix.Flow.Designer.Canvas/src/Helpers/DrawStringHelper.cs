/*
 * Draws label text in opaque black and shortens text to fit a width. TruncateString measures with
 * the caller's Graphics and font, then calls Truncate with a shrinking character count until the
 * measured result fits or nothing is left.
 */
using System.Drawing;
using System.Drawing.Text;

namespace ElbeRix.Flow.Designer.Canvas.Helpers
{
    public static class DrawStringHelper
    {
        public static void DrawString(Graphics graphics, PointF startPointF, Font font, string stringToDraw)
        {
            // The hint is set on the caller's Graphics and stays in effect after this method
            // returns.
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            var fmt = new StringFormat
            {
                Trimming = StringTrimming.EllipsisCharacter
            };

            var txtBrush = new SolidBrush(Color.FromArgb(255, 0, 0, 0));

            graphics.DrawString(
                stringToDraw,
                font,
                txtBrush,
                startPointF,
                fmt);
        }

        public static string TruncateString(string stringToDraw, float drawStringRectangleWidth, Graphics graphics, Font font)
        {
            // A negative width fits nothing, so no measuring is done.
            if (drawStringRectangleWidth < 0)
            {
                return string.Empty;
            }

            var sizeOfString = graphics.MeasureString(stringToDraw, font);

            if (drawStringRectangleWidth > sizeOfString.Width)
            {
                return stringToDraw;
            }

            var charactersCount = stringToDraw.Length;

            // Each pass keeps the first charactersCount characters of the original text plus
            // "...". The first pass uses the full length, so Truncate returns the text unchanged.
            // For example, "Hello" that is too wide yields "Hello", then "Hell...", then "Hel..."
            // if that fits. Reaching zero characters gives an empty string, which ends the loop.
            do
            {
                stringToDraw = Truncate(stringToDraw, charactersCount);
                if (string.IsNullOrWhiteSpace(stringToDraw))
                {
                    break;
                }

                sizeOfString = graphics.MeasureString(stringToDraw, font);

                charactersCount--;
            }
            while (drawStringRectangleWidth < sizeOfString.Width);

            return stringToDraw;
        }

        /// <summary>
        /// Appends "..." only when it cuts. Null or empty input comes back as is, and a
        /// non-positive length gives an empty string.
        /// </summary>
        private static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (maxLength <= 0)
            {
                return string.Empty;
            }

            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength) + "...";
            }

            return value;
        }
    }
}
