/*
 * Paints a list of column names as white text on dark gray rounded chips, laid out left to right
 * on one line, or italic gray placeholder text when the list is empty. Setting ColumnNames copies
 * the values and repaints at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;
using System;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Controls
{
    public class ColumnListPanel : Control
    {
        private string[] _columnNames = new string[0];
        private readonly Font font;
        private readonly Font italicFont;

        public ColumnListPanel()
        {
            this.font = new Font("Segoe UI", 8.25F);
            this.italicFont = new Font(this.font, FontStyle.Italic);
        }

        public string EmptyText { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            const int marginLeftRight = 4;
            const int marginTopBottom = 2;
            int x = 0;

            e.Graphics.Clear(Color.White);

            if (!this._columnNames.Any())
            {
                TextRenderer.DrawText(e.Graphics, this.EmptyText, this.italicFont, this.ClientRectangle, Color.DarkGray, TextFormatFlags.VerticalCenter);
            }

            foreach (var columnName in this._columnNames)
            {
                // Each chip is the measured text width plus 4 pixels per side, so a name 40 pixels
                // wide gives a 48-pixel chip.
                int colWidth = TextRenderer.MeasureText(columnName, this.font).Width;
                colWidth += (2 * marginLeftRight);

                // The first chip that would pass the right edge stops the drawing, so later names
                // are not shown even if they are shorter.
                if (colWidth + x > this.Width)
                {
                    break;
                }

                var columnNameRect = new Rectangle(x, marginTopBottom, colWidth, this.Height - (2 * marginTopBottom));
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillRoundRectangle(Brushes.DarkGray, columnNameRect, 2F);
                TextRenderer.DrawText(e.Graphics, columnName, font, columnNameRect, Color.White);

                // Chips are separated by a 2-pixel gap.
                x += colWidth + marginTopBottom;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnSizeChanged(e);
        }

        public IEnumerable<string> ColumnNames
        {
            get
            {
                return _columnNames;
            }

            set
            {
                // Copies to an array, so later changes to the passed sequence do not show. Update
                // paints at once instead of waiting for the next paint message.
                this._columnNames = value.ToArray();
                this.Invalidate();
                this.Update();
            }
        }

        /// <summary>
        /// Left empty because OnPaint clears the whole surface to white itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
    }
}
