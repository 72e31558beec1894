// Stand-in for DevAge.Drawing: where a visual element is placed inside its cell.
using System.Drawing;

namespace DevAge.Drawing
{
    public enum ContentAlignment
    {
        TopLeft, TopCenter, TopRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        BottomLeft, BottomCenter, BottomRight
    }

    public enum CheckBoxState
    {
        Undefined,
        Checked,
        Unchecked
    }

    public class AnchorArea
    {
        public AnchorArea(ContentAlignment alignment, bool stretch)
        {
            Alignment = alignment;
            Stretch = stretch;
        }

        public ContentAlignment Alignment { get; }
        public bool Stretch { get; }

        /// <summary>Places an element of the given size inside the area by the alignment.</summary>
        public RectangleF Place(RectangleF area, SizeF size)
        {
            if (Stretch)
                return area;
            var w = System.Math.Min(size.Width, area.Width);
            var h = System.Math.Min(size.Height, area.Height);
            float x, y;
            switch (Alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x = area.Left + (area.Width - w) / 2; break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x = area.Right - w; break;
                default:
                    x = area.Left; break;
            }
            switch (Alignment)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = area.Top + (area.Height - h) / 2; break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = area.Bottom - h; break;
                default:
                    y = area.Top; break;
            }
            return new RectangleF(x, y, w, h);
        }
    }
}
