// Stand-in for SourceGrid.Cells.Views.Cell: draws a cell from a list of visual elements.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace SourceGrid.Cells.Views
{
    public interface IView : ICloneable
    {
        Color BackColor { get; set; }
        Color ForeColor { get; set; }
        /// <summary>The font of the cell's text; null takes the grid's font.</summary>
        Font Font { get; set; }
        /// <summary>When set, drawn instead of the default light frame.</summary>
        RectangleBorder? Border { get; set; }
        void DrawCell(CellContext context, Graphics graphics, Rectangle area);
    }

    public class Cell : IView
    {
        private readonly Text text = new Text();

        public Color BackColor { get; set; } = SystemColors.Window;
        public Color ForeColor { get; set; } = SystemColors.ControlText;
        public Font Font { get; set; }
        public RectangleBorder? Border { get; set; }

        /// <summary>By default a cell shows its value as text.</summary>
        protected virtual void PrepareView(CellContext context)
        {
            text.Value = context.DisplayText;
            text.Font = Font ?? context.Grid?.Font ?? SystemFonts.DefaultFont;
            text.ForeColor = ForeColor;
        }

        protected virtual IEnumerable<IVisualElement> GetElements()
        {
            yield return text;
        }

        public void DrawCell(CellContext context, Graphics graphics, Rectangle area)
        {
            PrepareView(context);
            using (var brush = new SolidBrush(BackColor))
                graphics.FillRectangle(brush, area);
            var inner = new RectangleF(area.Left + 2, area.Top + 1, area.Width - 4, area.Height - 2);
            foreach (var element in GetElements())
                element.Draw(graphics, inner);
            if (Border.HasValue)
                Border.Value.Draw(graphics, area);
            else
                graphics.DrawRectangle(SystemPens.ControlLight, area.Left, area.Top, area.Width - 1, area.Height - 1);
        }

        /// <summary>A copy with the same colours, font and border.</summary>
        public virtual object Clone() => MemberwiseClone();
    }
}
