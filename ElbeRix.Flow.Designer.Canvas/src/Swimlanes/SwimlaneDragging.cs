/*
 * Resizes a lane while its splitter is dragged. Start records the lane's EndY and enters the drag
 * state, and each DragSwimlane call grows the lane by the pointer's distance from that last edge.
 * Stop returns to the idle state.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.States;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class SwimlaneDragging
    {
        private ObjectCanvas Canvas { get; }
        private float LastEndY { get; set; }

        public SwimlaneDragging(ObjectCanvas canvas)
        {
            Canvas = canvas;
        }

        public StateInformation Start(SwimlaneSplitter splitter)
        {
            var lane = splitter.Swimlane;
            LastEndY = lane.EndY;
            return new StateDragSwimLine(Canvas) { DraggedSwimLine = lane };
        }

        public void DragSwimlane(PointF movePoint)
        {
            if (!(Canvas.CurrentState is StateDragSwimLine stateDragSwimLine1))
                return;
            // Example: last edge 300 and pointer 320 give deltaY 20. If Expand refuses the change,
            // nothing moves.
            var deltaY = movePoint.Y - LastEndY;
            if (stateDragSwimLine1.DraggedSwimLine == null || !stateDragSwimLine1.DraggedSwimLine.Expand(deltaY))
                return;
            // Lanes below and their items shift by the same delta, so they keep their distance
            // from the moved edge.
            var list1 = Canvas.SwimlaneContainer.LowerSwimlanes(stateDragSwimLine1.DraggedSwimLine);
            var list2 = list1.SelectMany(s => s.BoundedItems).ToList();
            MoveItemsHelper.MoveItems(0.0f, deltaY, list2);
            list1.ForEach(s => s.Move(deltaY));
            // The baseline is re-read from the lane, so the next delta starts from where the edge
            // actually went.
            LastEndY = stateDragSwimLine1.DraggedSwimLine.EndY;
        }

        public StateInformation Stop()
        {
            return new StateNone(Canvas);
        }
    }
}
