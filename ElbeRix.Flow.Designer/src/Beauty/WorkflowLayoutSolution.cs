/*
 * Declares a class with a single private PlaceItem method for an image item, whose body is empty.
 */
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Beauty
{
	class WorkflowLayoutSolution
	{
		private void PlaceItem(ImageItem item)
		{

		}
	}
}
