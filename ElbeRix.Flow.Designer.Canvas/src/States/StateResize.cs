/*
 * Resize state that carries the item being resized, fixed at construction.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
	internal class StateResize : StateInformation
	{
		public StateResize(ResizableItem item, ObjectCanvas objectCanvas) : base(States.Resize, objectCanvas)
		{
			this.Item = item;
		}

		public ResizableItem Item { get; private set; }
	}
}
