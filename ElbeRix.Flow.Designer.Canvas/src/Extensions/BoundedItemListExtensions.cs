/*
 * Finds arrows whose two ends both lie in a list of bounded items.
 */
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Extensions
{

    public static class BoundedItemListExtensions
    {

        public static System.Collections.Generic.IEnumerable<ArrowItem> GetSelectedArrows(this System.Collections.Generic.List<BoundedItem> boundedItems)
        {
            if(boundedItems == null)
            {
                return new System.Collections.Generic.List<ArrowItem>();
            }
            // Arrows come from every ConnectableItem's connections, and Distinct removes those
            // reached from both ends. Only arrows with both SinkItem and TargetItem in the list
            // are kept.
            return boundedItems.Where(i => i is ConnectableItem).Cast<ConnectableItem>().SelectMany(i => i.Connections).Select(c => c.Arrow).Distinct().Where(c => boundedItems.Contains(c.SinkItem) && boundedItems.Contains(c.TargetItem));
        }

    }

}
