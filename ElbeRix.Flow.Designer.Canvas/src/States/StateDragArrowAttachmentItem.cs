/*
 * Records which arrow attachment item a drag started on, next to the viewport location kept by the
 * base, under the DragArrowAttachment state kind.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragArrowAttachmentItem : StateWithViewportLocation
    {
        public ArrowAttachmentItem MainDraggedItem { get; set; }
        
        public StateDragArrowAttachmentItem(ObjectCanvas canvas, ArrowAttachmentItem mainDraggedItem) 
            : base(States.DragArrowAttachment, canvas)
        {
            MainDraggedItem = mainDraggedItem;
        }
    }
}
