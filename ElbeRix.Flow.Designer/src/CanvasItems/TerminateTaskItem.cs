/*
 * A 42-by-42 end icon that takes only incoming sequence arrows and sends no arrows at all. It
 * keeps its TerminateConfiguration in Tag, draws itself as a red outline in the miniature view and
 * lets that configuration answer text searches when one is present.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	public class TerminateTaskItem : ImageItem
	{
		public TerminateTaskItem()
		{
			this.Image = new MultiScaleImage("end", 32);
			this.Size = new SizeF(42.0f, 42.0f);
		}

        public TerminateConfiguration Configuration
        {
            get { return this.Tag as TerminateConfiguration; }
            set { Tag = value; }
        }
        
        public override bool AcceptsIncomingConnections(Type arrowType)
		{
			return arrowType == typeof(SequenceArrow);
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return false;
		}

		public override void RenderAsMiniature(Graphics g, float scale)
		{
			// Position and size are multiplied by the miniature scale, so at scale 0.1 an item 42
			// wide is drawn as a circle 4.2 wide.
			g.DrawEllipse(Pens.Red, X * scale, Y * scale, Width * scale, Height * scale);
		}

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (Configuration != null) return Configuration.SearchForText(searchTerm, out matchingText);
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
