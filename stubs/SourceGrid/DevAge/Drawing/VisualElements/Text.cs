// Stand-in for DevAge.Drawing.VisualElements.Text: draws a string in a cell.
using System.Drawing;

namespace DevAge.Drawing.VisualElements
{
    public class Text : VisualElementBase
    {
        public string Value { get; set; }
        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public Color ForeColor { get; set; } = SystemColors.ControlText;

        public override SizeF Measure(Graphics graphics)
        {
            return string.IsNullOrEmpty(Value) ? SizeF.Empty : graphics.MeasureString(Value, Font);
        }

        protected override void OnDraw(Graphics graphics, RectangleF area)
        {
            if (string.IsNullOrEmpty(Value))
                return;
            using (var brush = new SolidBrush(ForeColor))
            using (var format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, LineAlignment = StringAlignment.Center })
                graphics.DrawString(Value, Font, brush, area, format);
        }
    }
}
