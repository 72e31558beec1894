// Stand-in for DevAge.Drawing.VisualElements.DropDownButton: a small drop-down arrow.
using System.Drawing;

namespace DevAge.Drawing.VisualElements
{
    public class DropDownButton : VisualElementBase
    {
        public override SizeF Measure(Graphics graphics) => new SizeF(14, 14);

        protected override void OnDraw(Graphics graphics, RectangleF area)
        {
            var cx = area.Left + area.Width / 2;
            var cy = area.Top + area.Height / 2;
            graphics.FillPolygon(SystemBrushes.ControlText, new[]
            {
                new PointF(cx - 4, cy - 2), new PointF(cx + 4, cy - 2), new PointF(cx, cy + 3)
            });
        }
    }
}
