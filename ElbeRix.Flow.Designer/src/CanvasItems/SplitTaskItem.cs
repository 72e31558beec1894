/*
 * Split node drawn as a 60 by 60 diamond with the split icon, allowing several outgoing arrows of
 * any type except data arrows; every instance shares one static icon.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.StepConfiguration;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class SplitTaskItem : RhombicItem
    {
        private static readonly MultiScaleImage image = new MultiScaleImage("split", 32);

        public SplitTaskItem()
        {
            Image = image;
            Size = new SizeF(60, 60);
        }


        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof(DataArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return true;
        }
    }
}
