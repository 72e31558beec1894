/*
 * A 42-by-42 table icon whose connection rules keep sequence arrows from mixing with other kinds.
 * It may send a sequence arrow only while every incoming arrow is a sequence arrow, and it may
 * receive one only while every outgoing arrow is a sequence arrow. Any number of non-sequence
 * arrows may leave it, but at most one sequence arrow may.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;
using System;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	public class TableItem : ImageItem
	{
		public TableItem()
		{
			this.Image = new MultiScaleImage("table", 32);
			this.Size = new SizeF(42.0f, 42.0f);
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return arrowType != typeof(SequenceArrow) || InboundConnections.All(c => c.Type == arrowType);
		}

		public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
		{
			return arrowType != typeof(SequenceArrow);
		}

		public override bool AcceptsIncomingConnections(Type arrowType)
		{
			if (arrowType == typeof(DataArrow))
			{
				// Data arrows may arrive only while every incoming arrow is a data arrow and no
				// sequence arrow leaves; on a bare item All is true and Any is false, so the first
				// data arrow is accepted.
				if (InboundConnections.All(c => c.Type == arrowType)) return !OutboundConnections.Any(c => c.Type == typeof(SequenceArrow));
				return false;
			}
			return arrowType != typeof(SequenceArrow) || OutboundConnections.All(c => c.Type == arrowType);
		}

        public TableCreationConfiguration Configuration
        {
            get { return this.Tag as TableCreationConfiguration; }
            set { Tag = value; }
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // A set configuration answers the search; otherwise the base search runs.
            if (Configuration != null) return Configuration.SearchForText(searchTerm, out matchingText);
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
