/*
 * Holds removed top and bottom swimlanes and left and right phases. Each pair goes back only when
 * both halves are set and the target collection is empty. The pair is then cleared, so it is
 * restored once. The properties can be set from outside but are read only here.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class RedoSwimlaneHelper
    {
        public TopSwimlane Top { private get; set; }
        public BottomSwimlane Bottom { private get; set; }
        public LeftSwimlanePhase Left { private get; set; }
        public RightSwimlanePhase Right { private get; set; }

        public void RedoTopAndBottomIfPossible(ICollection<Swimlane> swimLines)
        {
            if (Top == null ||Bottom == null || swimLines.Count > 0)
                return;
            swimLines.Add(Top);
            swimLines.Add(Bottom);
            Top = null;
            Bottom = null;
        }

        public void RedoLeftAndRightIfPossible(ICollection<SwimlanePhase> phases)
        {
            if (Left == null || Right == null || 0 < phases.Count)
                return;
            phases.Add(Left);
            phases.Add(Right);
            Left = null;
            Right = null;
        }
    }
}
