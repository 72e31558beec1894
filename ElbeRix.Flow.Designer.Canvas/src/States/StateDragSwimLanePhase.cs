/*
 * Holds the swimlane phase being dragged. It is null until set through the property, as
 * SwimlanePhaseDragging.Start does.
 */
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    public class StateDragSwimLanePhase : StateInformation
    {
        public SwimlanePhase DraggedSwimLanePhase { get; set; }

        public StateDragSwimLanePhase(ObjectCanvas canvas) : base(States.DragSwimLanePhase, canvas)
        {
        }
    }
}
