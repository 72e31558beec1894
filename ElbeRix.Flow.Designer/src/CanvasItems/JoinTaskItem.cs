/*
 * Rhombic 60×60 join node with a shared "join" image. It refuses outgoing data arrows, allows
 * several outgoing arrows of other types, and inherits its incoming rules.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    using ElbeRix.Flow.Designer.Canvas.Items;
    using ElbeRix.Flow.Designer.Properties;

    public class JoinTaskItem : RhombicItem
    {
        private static readonly MultiScaleImage image = new MultiScaleImage("join", 32);

        public JoinTaskItem()
            : base()
        {
            Image = image;
            Size = new SizeF(60, 60);
        }

        public override bool AcceptsOutgoingConnections( Type arrowType )
        {
            return arrowType != typeof( DataArrow );
        }

        public override bool AcceptsMultipleOutgoingConnections( Type arrowType )
        {
            return true;
        }
    }
}
