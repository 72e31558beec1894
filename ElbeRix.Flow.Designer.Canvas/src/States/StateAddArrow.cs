/*
 * Creates the state for adding an arrow by handing the arrow, its ghost arrow and the current
 * target to the base, with the state kind AddArrow.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateAddArrow : StateWithArrowsAndTarget
    {
        public StateAddArrow(ArrowItem arrow, ArrowItem ghostItem, ConnectableItem target, ObjectCanvas objectCanvas)
            : base(States.AddArrow, arrow, ghostItem, target, objectCanvas)
        {
        }
    }
}
