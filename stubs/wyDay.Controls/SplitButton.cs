// Replacement for wyDay.Controls.SplitButton (not served by any registry): a button with a drop-down
// arrow section on its right that opens a menu.
using System.Drawing;
using System.Windows.Forms;

namespace wyDay.Controls
{
    /// <summary>
    /// A click on the arrow section (or the Down key) opens <see cref="SplitMenuStrip"/>, or
    /// <see cref="SplitMenu"/> when no strip is set, under the button; a click elsewhere is an
    /// ordinary button click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitSectionWidth = 18;

        private ContextMenuStrip splitMenuStrip;
        private ContextMenu splitMenu;
        private bool menuOpen;

        /// <summary>The menu strip the arrow opens.</summary>
        public ContextMenuStrip SplitMenuStrip
        {
            get => splitMenuStrip;
            set
            {
                if (splitMenuStrip != null)
                    splitMenuStrip.Closed -= SplitMenuStrip_Closed;
                splitMenuStrip = value;
                if (splitMenuStrip != null)
                    splitMenuStrip.Closed += SplitMenuStrip_Closed;
                Invalidate();
            }
        }

        /// <summary>The classic context menu the arrow opens when no <see cref="SplitMenuStrip"/> is set.</summary>
        public ContextMenu SplitMenu
        {
            get => splitMenu;
            set
            {
                splitMenu = value;
                Invalidate();
            }
        }

        private bool HasMenu => splitMenuStrip != null || splitMenu != null;

        private Rectangle SplitSection => new Rectangle(Width - SplitSectionWidth, 0, SplitSectionWidth, Height);

        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            return HasMenu ? new Size(size.Width + SplitSectionWidth, size.Height) : size;
        }

        protected override bool IsInputKey(Keys keyData) => (keyData == Keys.Down && HasMenu) || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs kevent)
        {
            if (kevent.KeyCode == Keys.Down && HasMenu)
            {
                ShowMenu();
                kevent.Handled = true;
                return;
            }

            base.OnKeyDown(kevent);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left && HasMenu && SplitSection.Contains(mevent.Location))
            {
                ShowMenu();
                return;
            }

            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // The arrow's own mouse-up must not turn into a click of the button part.
            if (mevent.Button == MouseButtons.Left && HasMenu && SplitSection.Contains(mevent.Location))
                return;

            base.OnMouseUp(mevent);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!HasMenu)
                return;

            var section = SplitSection;
            var g = pevent.Graphics;
            var lineColor = Enabled ? SystemColors.ControlDark : SystemColors.ControlLight;
            using (var pen = new Pen(lineColor))
                g.DrawLine(pen, section.Left, section.Top + 4, section.Left, section.Bottom - 5);

            int cx = section.Left + section.Width / 2;
            int cy = section.Top + section.Height / 2;
            var arrow = new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) };
            using (var brush = new SolidBrush(Enabled ? (menuOpen ? SystemColors.Highlight : ForeColor) : SystemColors.GrayText))
                g.FillPolygon(brush, arrow);
        }

        private void ShowMenu()
        {
            var below = new Point(0, Height);
            menuOpen = true;
            Invalidate();
            if (splitMenuStrip != null)
            {
                splitMenuStrip.Show(this, below);
            }
            else
            {
                // ContextMenu.Show returns once the menu has closed.
                splitMenu.Show(this, below);
                menuOpen = false;
                Invalidate();
            }
        }

        private void SplitMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            menuOpen = false;
            Invalidate();
        }
    }
}
