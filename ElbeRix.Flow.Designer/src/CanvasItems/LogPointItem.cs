/*
 * Log point node: a 42 by 42 image that keeps its LogPointConfiguration in the item's Tag and
 * allows at most one outgoing arrow of any type except data arrows.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.StepConfiguration;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class LogPointItem : ImageItem
    {
        public LogPointItem()
        {
            Image = new MultiScaleImage("logpoint", 32);
            Size = new System.Drawing.SizeF(42, 42);
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof(DataArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return false;
        }
      
        public LogPointConfiguration Configuration
        {
            // Returns null when Tag is empty or holds anything other than a LogPointConfiguration.
            get { return Tag as LogPointConfiguration; }
            set { Tag = value; }
        }
    }
}
