/*
 * A flat button that paints itself. It clears to the design's transparent color, then draws the
 * image 20 px from the left edge, the text 10 px after the image, an optional warning icon 10 px
 * after the text, and a light gray line along the bottom. The ShowWarning setter repaints at once,
 * so the marker follows each change.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public class MenuButton : Button, IDesignableControl
    {
        private bool showWarning;

        public bool ShowWarning
        {
            get => showWarning;
            set
            {
                showWarning = value;
                Invalidate();
            }
        }

        public ControlDesign Design { get; set; }

        public MenuButton()
        {
            FlatStyle = FlatStyle.Flat;
            Margin = new Padding(0);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Design has to be assigned before the first paint, because every color and the font
            // come from it.
            pevent.Graphics.Clear(Design.TransparentColor);

            var pad = 20;
            if (Image != null)
            {
                pevent.Graphics.DrawImage(Image, new PointF(pad, (pevent.ClipRectangle.Height - Image.Height) / 2));
            }

            var stringSize = pevent.Graphics.MeasureString(Text, Design.Font ?? Font);

            // Example: a 16 px image puts the text at x = 20 + 10 + 16 = 46; with no image it
            // starts at 30.
            var x = pad + 10 + (Image?.Width ?? 0);
            TextRenderer.DrawText(pevent.Graphics, Text, Design.Font ?? Font, new Point(x, (int)((pevent.ClipRectangle.Height - stringSize.Height) / 2)), Design.ForeColor);

            if (ShowWarning)
            {
                // Placed using the measured text width, so it follows the text whatever its
                // length.
                pevent.Graphics.DrawImage(Resources.warning, new PointF(x + 10 + stringSize.Width, (pevent.ClipRectangle.Height - Resources.warning.Height) / 2));
            }

            pevent.Graphics.DrawLine(Pens.LightGray, new Point(pevent.ClipRectangle.Left, pevent.ClipRectangle.Bottom - 1), new Point(pevent.ClipRectangle.Right, pevent.ClipRectangle.Bottom - 1));
        }
    }
}
