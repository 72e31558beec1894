/*
 * Holds one text notification with its font, color and a ContentAlignment. It draws the text at
 * the matching anchor point of an area of the given size, shifted by offset.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas {
  public class NotificationItem {
    public ContentAlignment Location {
      get;
      set;
    }

    public Font Font {
      get;
      set;
    }

    public Color Color {
      get;
      set;
    }

    public string Text {
      get;
      set;
    }

    public void Render(Graphics g, PointF offset, Size size) {
      using (SolidBrush brush = new SolidBrush(Color)) {
        // The anchor starts at the top-left corner with near alignment, and TopLeft or any value
        // not listed below keeps it there.
        Point location = new Point(0, 0);
        StringFormat format = new StringFormat();
        // Each case moves the anchor to a point of the area and sets the StringFormat so that the
        // same point of the text lands on it. Example: BottomRight with size 200x100 anchors at
        // (200,100), with the text's bottom-right corner there. Halves use integer division, so a
        // width of 201 gives x = 100.
        switch (Location) {
          case ContentAlignment.TopCenter:
            location.X = size.Width / 2;
            format.Alignment = StringAlignment.Center;
            break;
          case ContentAlignment.TopRight:
            location.X = size.Width;
            format.Alignment = StringAlignment.Far;
            break;
          case ContentAlignment.MiddleLeft:
            location.Y = size.Height / 2;
            format.LineAlignment = StringAlignment.Center;
            break;
          case ContentAlignment.MiddleCenter:
            location.X = size.Width / 2;
            location.Y = size.Height / 2;
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            break;
          case ContentAlignment.MiddleRight:
            location.X = size.Width;
            location.Y = size.Height / 2;
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;
            break;
          case ContentAlignment.BottomLeft:
            location.Y = size.Height;
            format.LineAlignment = StringAlignment.Far;
            break;
          case ContentAlignment.BottomCenter:
            location.X = size.Width / 2;
            location.Y = size.Height;
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;
            break;
          case ContentAlignment.BottomRight:
            location.X = size.Width;
            location.Y = size.Height;
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;
            break;
        }
        g.DrawString(Text, Font, brush, location.X + offset.X, location.Y + offset.Y, format);
      }
    }
  }
}
