using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// Draws a row of an icon followed by its text, both vertically centred on the row; list boxes
    /// and tooltips measure a row with Measure before drawing it with Render.
    /// </summary>
    public static class IconAndTextRenderer
    {
        /// <summary>
        /// Pixels between the icon and the text.
        /// </summary>
        private const int Gap = 3;

        private const TextFormatFlags Flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;

        public static Size Measure(Image icon, string text, Font font)
        {
            var textSize = TextRenderer.MeasureText(text ?? string.Empty, font, Size.Empty, Flags);
            int iconWidth = icon?.Width ?? 0;
            int iconHeight = icon?.Height ?? 0;
            return new Size(iconWidth + Gap + textSize.Width, Math.Max(iconHeight, textSize.Height));
        }

        public static void Render(int x, int y, Image icon, string text, Font font, Graphics graphics)
        {
            Render(x, y, icon, text, font, graphics, SystemColors.ControlText);
        }

        public static void Render(int x, int y, Image icon, string text, Font font, Graphics graphics, Color textColor)
        {
            var size = Measure(icon, text, font);
            int textX = x;
            if (icon != null)
            {
                graphics.DrawImage(icon, x, y + (size.Height - icon.Height) / 2, icon.Width, icon.Height);
                textX += icon.Width + Gap;
            }

            var textSize = TextRenderer.MeasureText(text ?? string.Empty, font, Size.Empty, Flags);
            TextRenderer.DrawText(graphics, text ?? string.Empty, font, new Point(textX, y + (size.Height - textSize.Height) / 2), textColor, Flags);
        }
    }
}
