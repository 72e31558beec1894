/*
 * Holds what a drag of bounded items needs: the item under the mouse, its starting left and top,
 * the selected arrows, the joints aligned on each axis and the viewport location at the start. The
 * constructor sets all of these except InsertArrow, which is assigned later.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragBoundedItems : StateWithViewportLocation
    {
        /// <summary>
        /// The constructor does not set this, so it stays null until something assigns it.
        /// </summary>
        public ArrowItem InsertArrow { get; set; }
        
        public BoundedItem MainDraggedItem;
        /// <summary>
        /// The main item's left and top when the drag began, stored exactly as passed in.
        /// </summary>
        public float OriginalItemLeft;
        public float OriginalItemTop;
        public ArrowItem[] SelectedArrows;
        public ArrowItem.ConnectorJoint[] XAlignedJoints;
        public ArrowItem.ConnectorJoint[] YAlignedJoints;

        public StateDragBoundedItems(BoundedItem mainDraggedItem,
                                     float originalItemLeft,
                                     float originalItemTop,
                                     ArrowItem[] selectedConnectors,
                                     ArrowItem.ConnectorJoint[] xAlignedJoints,
                                     ArrowItem.ConnectorJoint[] yAlignedJoints,
                                     PointF viewPortLocation,
                                     ObjectCanvas objectCanvas)
            : base(States.DragBoundedItems, objectCanvas)
        {
            MainDraggedItem = mainDraggedItem;
            OriginalItemLeft = originalItemLeft;
            OriginalItemTop = originalItemTop;
            SelectedArrows = selectedConnectors;
            XAlignedJoints = xAlignedJoints;
            YAlignedJoints = yAlignedJoints;

            // This runs after the base constructor has already raised StateChanged, so handlers of
            // that event see the fields above still unset.
            SetViewportLocation(viewPortLocation);
        }
    }
}
