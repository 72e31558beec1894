/*
 * Handles dragging a phase splitter. Start records the phase's EndX and returns a
 * StateDragSwimLanePhase for the canvas to make current. Each mouse move then widens or narrows
 * that phase and shifts every later phase and its items by the same amount. Stop returns
 * StateNone.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.States;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class SwimlanePhaseDragging
    {
        /// <summary>
        /// Holds the dragged phase's EndX after the last accepted move, and each delta is measured
        /// from it.
        /// </summary>
        private float LastEndX { get; set; }
        private ObjectCanvas Canvas { get; }

        public SwimlanePhaseDragging(ObjectCanvas canvas)
        {
            Canvas = canvas;
        }

        public StateInformation Start(SwimlanePhaseSplitter splitter)
        {
            SwimlanePhase phase = splitter.SwimlanePhase;
            LastEndX = phase.EndX;
            return new StateDragSwimLanePhase(Canvas){ DraggedSwimLanePhase = phase };
        }

        public void DragSwimLanePhase(PointF movePoint)
        {
            // Moves are ignored unless the canvas's current state is a StateDragSwimLanePhase,
            // such as the one Start returned.
            var state = Canvas.CurrentState as StateDragSwimLanePhase;
            if (state == null)
            {
                return;
            }

            // Example: LastEndX 300 and mouse X 320 give deltaX 20. If Expand refuses the change,
            // nothing moves and LastEndX stays at 300.
            float deltaX = movePoint.X - LastEndX;
            if (state.DraggedSwimLanePhase == null || !state.DraggedSwimLanePhase.Expand(deltaX))
            {
                return;
            }

            var phases = Canvas.SwimlanePhaseContainer.NextSwimlanePhases(state.DraggedSwimLanePhase);
            // The items are collected before the phases move, so which items belong to each phase
            // is judged by the old positions.
            var boundedItems = phases.SelectMany(s => s.BoundedItems).ToList();
            MoveItemsHelper.MoveItems(deltaX, 0, boundedItems);
            phases.ForEach(s => s.Move(deltaX));

            // The value comes from the phase, not the mouse, so the next delta starts from
            // wherever Expand left the edge.
            LastEndX = state.DraggedSwimLanePhase.EndX;
        }

        public StateInformation Stop()
        {
            return new StateNone(Canvas);
        }
    }
}
