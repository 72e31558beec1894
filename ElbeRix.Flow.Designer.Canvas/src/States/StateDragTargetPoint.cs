/*
 * Starts a drag of an arrow's target end, keeping the arrow, its ghost arrow, the current target
 * and the arrow's target item as it was when the state was created.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragTargetPoint : StateWithArrowsAndTarget
    {
        public ConnectableItem GhostTarget { get; private set; }

        public StateDragTargetPoint(ArrowItem arrow, ArrowItem ghostArrow, ConnectableItem target, ObjectCanvas objectCanvas)
            : base(States.DragTargetPoint, arrow, ghostArrow, target, objectCanvas)
        {
            // This is read once here, so later changes to the arrow's target item do not update
            // it.
            GhostTarget = arrow.TargetItem;
        }
    }
}
