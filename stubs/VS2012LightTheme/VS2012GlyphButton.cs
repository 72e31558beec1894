// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): a flat button that shows a
// glyph, lights up under the mouse and raises Click; used on captions and the document tab strip.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012GlyphButton : Control
    {
        private readonly Func<Color> foreground;
        private VS2012Glyph glyph;
        private bool hover;
        private bool pressed;

        public VS2012GlyphButton(VS2012Glyph glyph, Func<Color> foreground)
        {
            this.glyph = glyph;
            this.foreground = foreground;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Color.Transparent;
            Size = new Size(15, 15);
        }

        public VS2012Glyph Glyph
        {
            get => glyph;
            set
            {
                glyph = value;
                Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hover = false;
            pressed = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            pressed = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var color = foreground();
            if (hover || pressed)
            {
                using (var brush = new SolidBrush(pressed ? Color.FromArgb(120, color) : Color.FromArgb(60, color)))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
            }

            VS2012Glyphs.Draw(e.Graphics, glyph, ClientRectangle, color);
        }
    }
}
