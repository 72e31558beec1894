/*
 * Arrow state with a connectable target that is set at construction and can be replaced later. It
 * also has an arrow target that stays null until SetArrowTarget is called. The constructor is
 * protected, so only subclasses create it.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateWithArrowsAndTarget : StateWithArrows
    {
        protected StateWithArrowsAndTarget(States state, ArrowItem arrow, ArrowItem ghostArrow, ConnectableItem target, ObjectCanvas canvas)
            : base(state, arrow, ghostArrow, canvas)
        {
            Target = target;
        }
        public ConnectableItem Target { get; private set; }
        public ArrowItem ArrowTarget { get; private set; }

        public void SetArrowTarget(ArrowItem arrowTarget)
        {
            ArrowTarget = arrowTarget;
        }
        public void SetTarget(ConnectableItem target)
        {
            Target = target;
        }
    }
}
