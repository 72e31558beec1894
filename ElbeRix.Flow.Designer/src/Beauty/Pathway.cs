/*
 * Holds an integer level that is set at construction and can be changed only from inside the
 * class.
 */
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Designer.Beauty
{
	class Pathway
	{
		public Pathway(int level)
		{
			Level = level;
		}
		public int Level { get; private set; }
	}
}
