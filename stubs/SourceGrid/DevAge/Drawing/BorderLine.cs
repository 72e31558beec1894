// Stand-in for DevAge.Drawing.BorderLine: one side of a cell border (colour and width).
using System.Drawing;

namespace DevAge.Drawing
{
    public struct BorderLine
    {
        public static readonly BorderLine NoBorder = new BorderLine(Color.Empty, 0);

        public BorderLine(Color color, float width)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; }
        public float Width { get; }
    }
}
