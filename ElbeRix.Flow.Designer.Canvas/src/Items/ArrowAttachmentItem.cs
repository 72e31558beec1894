/*
 * Base for items attached to an arrow. Each item is a fixed-size box, hit-tested around a center
 * point. In Default mode the arrow supplies that point; in Absolute mode it is the stored
 * Position.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public abstract class ArrowAttachmentItem : CanvasItem
    {
	    protected abstract SizeF Size { get; }
	    public virtual bool Draggable { get { return true; } }
		protected RectangleF Bounds {
            get
            {
                var size = Size;
                var point = Positioning == AttachmentPositioning.Default ? Arrow.GetAttachmentCenterPoint(size) : Position;
                return new RectangleF(new PointF(point.X - size.Width / 2, point.Y - size.Height / 2), size);
            }
        }

	    public enum AttachmentPositioning
	    {
			Default, 
			Absolute
	    }
		
		public ArrowItem Arrow { get; }
		public AttachmentPositioning Positioning { get; set; }
		public PointF Position { get; set; }

		protected ArrowAttachmentItem(ArrowItem arrow)
        {
            this.Arrow = arrow;
        }

        public override bool HitTest(PointF point)
        {
            // Attachments cannot be hit while the canvas is in navigation mode.
            return !Arrow.Canvas.InNavigationMode && Bounds.Contains(point);
        }
    }
}
