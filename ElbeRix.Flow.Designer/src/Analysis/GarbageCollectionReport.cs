/*
 * Declares GarbageCollectionReport, a class with no members.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Analysis
{
	class GarbageCollectionReport
	{
	}
}
