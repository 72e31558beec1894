/*
 * A 42-by-42 tag icon that can send one outgoing arrow of any kind except a data arrow and leaves
 * its incoming rules to the base class.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	internal class TagItem : ImageItem
	{
		public TagItem()
		{
			this.Image = new MultiScaleImage("tag", 32);
			this.Size = new SizeF(42.0f, 42.0f);
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return arrowType != typeof(DataArrow);
		}
		public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
		{
			return false;
		}
	}
}
