/*
 * Offers a static Beautify call on an ObjectCanvas whose body makes no change to it.
 */
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Beauty
{
	static class WorkflowBeautifier
	{
		public static void Beautify(ObjectCanvas canvas)
		{
		}
	}
}
