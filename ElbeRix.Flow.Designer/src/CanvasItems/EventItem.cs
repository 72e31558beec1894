/*
 * Rhombic 60×60 event node that acts only as a source. It takes no incoming arrows and sends at
 * most one outgoing arrow, which must be a DataArrow. Its settings are read from Tag as an
 * EventConfiguration.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    using System;

    public class EventItem : RhombicItem
    {
        private static readonly MultiScaleImage image = new MultiScaleImage("event", 32);

        public EventItem()
            : base()
        {
            Image = image;
            Size = new SizeF(60, 60);
        }

        public EventConfiguration Configuration
        {
            // Read-only; null when Tag is not an EventConfiguration.
            get { return Tag as EventConfiguration; }
        }
       
        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return false;
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            // Only data arrows may leave an event; sequence arrows are refused.
            return arrowType == typeof (DataArrow);
        }
        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return false;
        }
    }
}
