/*
 * Passes the arrow whose joint is dragged and its ghost arrow to the base as a DragArrowJoint
 * state, and adds no data of its own.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragArrowJoint : StateWithArrows
    {
        public StateDragArrowJoint(ArrowItem arrow, ArrowItem ghostArrow, ObjectCanvas objectCanvas)
            : base(States.DragArrowJoint, arrow, ghostArrow, objectCanvas)

        {
        }
    }
}
