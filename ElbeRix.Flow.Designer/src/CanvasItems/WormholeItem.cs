/*
 * A 22-by-22 connectable point that lets arrows pass in one direction only: once it has an
 * outgoing arrow it refuses incoming ones, once it has an incoming arrow it refuses outgoing ones,
 * and it takes at most one incoming arrow.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using System;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	public class WormholeItem : ConnectableItem
	{
		public WormholeItem()
		{
			this.Size = new SizeF(22, 22);
		}

		public override bool AcceptsIncomingConnections(Type arrowType)
		{
			return !this.OutboundConnections.Any();
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return !this.InboundConnections.Any();
		}

		public override bool AcceptsMultipleIncomingConnections(Type arrowType)
		{
			return false;
		}
	}
}
