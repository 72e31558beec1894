/*
 * State carrying an arrow and its ghost arrow. The state kind is passed in so subclasses can reuse
 * it.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateWithArrows : StateInformation
    {
        public StateWithArrows(States state, ArrowItem arrow, ArrowItem ghostArrow, ObjectCanvas canvas)
            : base(state, canvas)
        {
            Arrow = arrow;
            GhostArrow = ghostArrow;
        }
        public ArrowItem Arrow { get; private set; }
        public ArrowItem GhostArrow { get; private set; }
    }
}
