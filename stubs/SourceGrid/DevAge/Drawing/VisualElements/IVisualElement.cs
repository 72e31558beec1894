// Stand-in for DevAge.Drawing.VisualElements: the pieces a SourceGrid cell view draws.
using System.Drawing;

namespace DevAge.Drawing.VisualElements
{
    public interface IVisualElement
    {
        AnchorArea AnchorArea { get; set; }
        SizeF Measure(Graphics graphics);
        void Draw(Graphics graphics, RectangleF area);
    }

    public abstract class VisualElementBase : IVisualElement
    {
        public AnchorArea AnchorArea { get; set; }

        public abstract SizeF Measure(Graphics graphics);

        protected abstract void OnDraw(Graphics graphics, RectangleF area);

        public void Draw(Graphics graphics, RectangleF area)
        {
            var placed = AnchorArea == null ? area : AnchorArea.Place(area, Measure(graphics));
            OnDraw(graphics, placed);
        }
    }
}
