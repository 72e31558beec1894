/*
 * Starts a drag of an arrow's sink end, keeping the arrow, its ghost arrow, the current target and
 * the arrow's sink item as it was when the state was created.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragSinkPoint : StateWithArrowsAndTarget
    {
        public ConnectableItem GhostSink { get; private set; }

        public StateDragSinkPoint(ArrowItem arrow, ArrowItem ghostArrow, ConnectableItem target, ObjectCanvas objectCanvas)
            : base(States.DragSinkPoint, arrow, ghostArrow, target, objectCanvas)
        {
            // This is read once here, so later changes to the arrow's sink item do not update it.
            GhostSink = arrow.SinkItem;
        }
    }
}
