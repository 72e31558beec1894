// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): draws the small flat glyphs
// of the caption and tab buttons, so the theme needs no image files.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal enum VS2012Glyph
    {
        Close,
        Pinned,
        Unpinned,
        Options,
        WindowList
    }

    internal static class VS2012Glyphs
    {
        /// <summary>Draws <paramref name="glyph"/> centred in <paramref name="bounds"/>.</summary>
        public static void Draw(Graphics g, VS2012Glyph glyph, Rectangle bounds, Color color)
        {
            int cx = bounds.Left + bounds.Width / 2;
            int cy = bounds.Top + bounds.Height / 2;
            var oldMode = g.SmoothingMode;
            using (var pen = new Pen(color, 1.6f))
            using (var brush = new SolidBrush(color))
            {
                switch (glyph)
                {
                    case VS2012Glyph.Close:
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawLine(pen, cx - 3, cy - 3, cx + 3, cy + 3);
                        g.DrawLine(pen, cx + 3, cy - 3, cx - 3, cy + 3);
                        break;
                    case VS2012Glyph.Pinned:
                        // Upright pin: the window stays docked.
                        pen.Width = 1f;
                        g.DrawRectangle(pen, cx - 2, cy - 5, 4, 6);
                        g.DrawLine(pen, cx + 1, cy - 5, cx + 1, cy + 1);
                        g.DrawLine(pen, cx - 4, cy + 1, cx + 4, cy + 1);
                        g.DrawLine(pen, cx, cy + 1, cx, cy + 5);
                        break;
                    case VS2012Glyph.Unpinned:
                        // Pin on its side: the window hides to the edge.
                        pen.Width = 1f;
                        g.DrawRectangle(pen, cx - 1, cy - 2, 6, 4);
                        g.DrawLine(pen, cx - 1, cy + 1, cx + 5, cy + 1);
                        g.DrawLine(pen, cx - 1, cy - 4, cx - 1, cy + 4);
                        g.DrawLine(pen, cx - 5, cy, cx - 1, cy);
                        break;
                    case VS2012Glyph.Options:
                        g.FillPolygon(brush, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
                        break;
                    case VS2012Glyph.WindowList:
                        g.FillPolygon(brush, new[] { new Point(cx - 4, cy - 1), new Point(cx + 5, cy - 1), new Point(cx, cy + 4) });
                        g.FillRectangle(brush, cx - 4, cy - 4, 9, 2);
                        break;
                }
            }

            g.SmoothingMode = oldMode;
        }
    }
}
