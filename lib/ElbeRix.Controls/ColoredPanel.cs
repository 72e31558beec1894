using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// A panel drawn with a one-pixel border in its own colour, used for message bars.
    /// </summary>
    public class ColoredPanel : Panel
    {
        private Color borderColor = Color.Gray;

        public ColoredPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public Color BorderColor
        {
            get => borderColor;
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(borderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
