// Stand-in for DevAge.Drawing.VisualElements.CheckBox: a check box glyph.
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Drawing.VisualElements
{
    public class CheckBox : VisualElementBase
    {
        public CheckBoxState CheckBoxState { get; set; }

        public override SizeF Measure(Graphics graphics) => new SizeF(13, 13);

        protected override void OnDraw(Graphics graphics, RectangleF area)
        {
            var state = CheckBoxState == CheckBoxState.Checked ? ButtonState.Checked : ButtonState.Normal;
            ControlPaint.DrawCheckBox(graphics, (int)area.Left, (int)area.Top, 13, 13, state | ButtonState.Flat);
        }
    }
}
