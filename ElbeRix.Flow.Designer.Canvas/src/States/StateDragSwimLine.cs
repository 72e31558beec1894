/*
 * Holds the swimlane being dragged, which stays null until the creator sets DraggedSwimLine after
 * construction.
 */
using ElbeRix.Flow.Designer.Canvas.Swimlanes;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    public class StateDragSwimLine : StateInformation
    {
        public Swimlane DraggedSwimLine { get; set; }

        public StateDragSwimLine(ObjectCanvas canvas) : base(States.DragSwimLine, canvas)
        {
        }
    }
}
