/*
 * Walks the image items reachable through outbound arrows from a start item and calls back with
 * each item and the item it was reached from; the start item comes with a null previous item.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Analysis
{
	public static class ItemTraversal
	{
		public delegate void ItemEncounterCallback(ImageItem item, ImageItem previous);

		public static void Traverse(ImageItem fromStep, ItemEncounterCallback action)
		{
			var visited = new HashSet<ImageItem>();
			Traverse(fromStep, null, action, visited);
		}

		private static void Traverse(ImageItem step, ImageItem previous, ItemEncounterCallback action, HashSet<ImageItem> visited)
		{
			action(step, previous);
			visited.Add(step);
			foreach (var item in step.OutboundConnections
				.Select(c => c.Arrow.TargetItem)
				.OfType<ImageItem>()
				.Where(i => !visited.Contains(i))
			)
			{
				Traverse(item, step, action, visited);
			}
			// Removing the item on the way back guards only the current path, which stops cycles
			// but lets an item be reported again along another path: with A to B, A to C, B to D
			// and C to D, D is reported once from B and once from C.
			visited.Remove(step);
		}
	}
}
