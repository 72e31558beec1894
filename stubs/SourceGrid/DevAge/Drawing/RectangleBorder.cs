// Stand-in for DevAge.Drawing.RectangleBorder: the four border lines of a cell.
using System.Drawing;

namespace DevAge.Drawing
{
    public struct RectangleBorder
    {
        /// <summary>The horizontal line is used for top and bottom, the vertical one for left and right.</summary>
        public RectangleBorder(BorderLine horizontal, BorderLine vertical)
            : this(horizontal, horizontal, vertical, vertical)
        {
        }

        public RectangleBorder(BorderLine top, BorderLine bottom, BorderLine left, BorderLine right)
        {
            Top = top;
            Bottom = bottom;
            Left = left;
            Right = right;
        }

        public BorderLine Top { get; }
        public BorderLine Bottom { get; }
        public BorderLine Left { get; }
        public BorderLine Right { get; }

        /// <summary>Draws the bottom and right lines; neighbouring cells draw the others, so lines are not doubled.</summary>
        public void Draw(Graphics graphics, Rectangle area)
        {
            if (Bottom.Width > 0)
                using (var pen = new Pen(Bottom.Color, Bottom.Width))
                    graphics.DrawLine(pen, area.Left, area.Bottom - 1, area.Right - 1, area.Bottom - 1);
            if (Right.Width > 0)
                using (var pen = new Pen(Right.Color, Right.Width))
                    graphics.DrawLine(pen, area.Right - 1, area.Top, area.Right - 1, area.Bottom - 1);
        }
    }
}
