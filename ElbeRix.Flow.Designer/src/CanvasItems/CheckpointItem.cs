/*
 * Canvas item for a checkpoint step, drawn with the "checkpoint" image in a 42×42 box, with its
 * settings kept in Tag as a CheckpointConfiguration. It accepts any incoming arrow and refuses
 * outgoing data arrows. It allows several outgoing arrows only when their type is exactly
 * SequenceArrow. Text search goes to the configuration when one is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Properties;
using Svg;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class CheckpointItem : ImageItem
    {
        public CheckpointItem() : base()
        {
            Image = new MultiScaleImage("checkpoint", 32);
            Size = new SizeF(42, 42);
        }

        public ElbeRix.Flow.Designer.StepConfiguration.CheckpointConfiguration Configuration
        {
            // Null whenever Tag holds something other than a CheckpointConfiguration.
            get { return Tag as ElbeRix.Flow.Designer.StepConfiguration.CheckpointConfiguration; }
            set { Tag = value;  }
        }

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return true;

        }
        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof(DataArrow);
        }
        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            // Exact type comparison, so a subclass such as BezierSequenceArrow gets false.
            return arrowType == typeof(SequenceArrow);          
        }
        public override bool SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText)
        {
            if(Configuration != null)
            {
                return Configuration.SearchForText(searchTerm, out matchingText);
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
