/*
 * Captures a drag of one arrow segment. The base holds the arrow and its ghost arrow, and this
 * type keeps the direction and the starting point given when the drag begins.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateDragArrowSegment : StateWithArrows
    {
        public StateDragArrowSegment(ArrowItem arrow, ArrowItem ghostArrow, ObjectCanvas.BeforeArrowSegmentMoveEventArgs.Directions direction, PointF startPoint, ObjectCanvas objectCanvas)
            : base(States.DragArrowSegment, arrow, ghostArrow, objectCanvas)
        {
            Direction = direction;
            StartPoint = startPoint;
        }

        /// <summary>
        /// Both values are set only by the constructor and stay the same for the whole drag.
        /// </summary>
        public ObjectCanvas.BeforeArrowSegmentMoveEventArgs.Directions Direction { get; private set; }
        public PointF StartPoint { get; private set; }
    }
}
