/*
 * A 42-by-42 voice icon that accepts any incoming arrow and can send one outgoing arrow of any
 * kind except a data arrow.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	internal sealed class VoiceTaskItem : ImageItem
	{
		public VoiceTaskItem()
		{
			this.Image = new MultiScaleImage("voice-step", 32);
			this.Size = new SizeF(42.0f, 42.0f);
		}

		public override bool AcceptsIncomingConnections(Type arrowType)
		{
			return true;
		}

		public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
		{
			return false;
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return arrowType != typeof(DataArrow);
		}
	}
}
