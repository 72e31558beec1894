using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// A button that opens its menu below itself when clicked, with a small arrow on its right side
    /// that shows it has one.
    /// </summary>
    public class DropDownMenuButton : Button
    {
        private const int ArrowWidth = 7;

        [DefaultValue(null)]
        public ContextMenuStrip Menu { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Menu?.Show(this, new Point(0, Height));
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (Menu == null)
                return;
            int x = ClientRectangle.Right - ArrowWidth - 4;
            int y = ClientRectangle.Height / 2 - 1;
            var arrow = new[] { new Point(x, y), new Point(x + ArrowWidth, y), new Point(x + ArrowWidth / 2, y + ArrowWidth / 2 + 1) };
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                pevent.Graphics.FillPolygon(brush, arrow);
        }
    }
}
