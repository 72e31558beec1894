/*
 * Navigation helpers over connectable canvas items that walk the connections' arrows. Arrows that
 * are DataArrow count as data links, and all other arrows count as sequence links. Sources are
 * read from each inbound arrow's SinkItem, and targets from each outbound arrow's TargetItem. Root
 * climbs sequence links, and the seeding check descends data links, both recursively.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Compilation
{
    internal static class ConnectableItemExtensions
    {
        public static IEnumerable<ConnectableItem> Targets(this ConnectableItem canvasItem)
        {
            return canvasItem.OutboundConnections.Select(x => x.Arrow.TargetItem);
        }

        public static IEnumerable<ConnectableItem> Sources(this ConnectableItem canvasItem)
        {
            return canvasItem.InboundConnections.Select(x => x.Arrow.SinkItem);
        }

        /// <summary>
        /// Return connectable item containing data connections.
        /// </summary>
        /// <param name="canvasItem"></param>
        /// <returns></returns>
        public static IEnumerable<ConnectableItem> DataSources(this ConnectableItem canvasItem)
        {
            return canvasItem.InboundConnections.Where(x => x.Arrow is DataArrow)
                .Select(x => x.Arrow.SinkItem);
        }

        public static bool IsDataSourceToOnlineSeededInitialStep(this ConnectableItem canvasItem)
        {
            foreach (var c in canvasItem.OutboundConnections.Where(c => c.Arrow is DataArrow))
            {
                // The first initial step reached settles the answer, and later outbound data
                // connections are not examined.
                if (c.TargetItem is InitialStepItem step)
                {
                    // A step with no parent swimlane counts as online, because the null falls back
                    // to false before negation.
                    return !(step.ParentSwimlane?.RunSeedsOffline ?? false);
                }

                // Non-step targets are searched depth-first through their own outbound data
                // connections.
                if (c.TargetItem.IsDataSourceToOnlineSeededInitialStep())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns connectable items that are source in sequence.
        /// </summary>
        public static IEnumerable<ConnectableItem> SequenceSources(this ConnectableItem canvasItem)
        {
            return canvasItem.InboundConnections.Where(x => !(x.Arrow is DataArrow))
                .Select(x => x.Arrow.SinkItem);
        }

        /// <summary>
        /// Returns the root of the sequence.
        /// </summary>
        /// <param name="canvasItem"></param>
        /// <returns></returns>
        public static ConnectableItem Root(this ConnectableItem canvasItem)
        {
            // Only the first sequence source is followed when there are several. For a chain A to
            // B to C, C.Root() goes to B and then to A, and A has no source, so A is returned.
            var source = canvasItem.SequenceSources().FirstOrDefault();
            return source?.Root() ?? canvasItem;
        }
    }
}
