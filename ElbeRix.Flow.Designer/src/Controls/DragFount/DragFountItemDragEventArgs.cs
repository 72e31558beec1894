/*
 * Event data pairing a dragged DragFountItem with its payload object.
 */
using System;

namespace ElbeRix.Flow.Designer.Controls.DragFount
{
    public class DragFountItemDragEventArgs : EventArgs
    {
        public DragFountItem Item { get; set; }
        public object Data { get; set; }
    }
}
