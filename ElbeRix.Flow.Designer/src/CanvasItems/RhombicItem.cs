/*
 * Base for diamond-shaped nodes: it marks them non-rectangular and builds an outline path of a
 * diamond inset by MARGIN from the item bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class RhombicItem : ImageItem
    {
        // Inset of the diamond from the item's bounds on every side.
        private const float MARGIN = 2f;

        public override bool IsRectangular => false;
        
        public override void CreateOutline()
        {
            var x = Location.X + MARGIN;
            var y = Location.Y + MARGIN;
            var adjustedWidth = Size.Width - (MARGIN * 2);
            var adjustedHeight = Size.Width - (MARGIN * 2);

            var path = new GraphicsPath();
            path.StartFigure();

            // Three lines go from the left corner to top, right and bottom, and CloseFigure adds
            // the fourth side; e.g. at (0, 0) with size 60 the corners are (2, 30), (30, 2), (58,
            // 30), (30, 58).
            path.AddLine(new PointF(x, y + adjustedHeight / 2), new PointF(x + adjustedWidth / 2, y));
            path.AddLine(new PointF(x + adjustedWidth / 2, y), new PointF(x + adjustedWidth, y + adjustedHeight / 2));
            path.AddLine(new PointF(x + adjustedWidth, y + adjustedHeight / 2), new PointF(x + adjustedWidth / 2, y + adjustedHeight));

            path.CloseFigure();
            Outline = path;
        }
    }
}
