/*
 * Collects the version identifiers that a set of canvas items depends on, each paired with the
 * image item that refers to it. Subworkflow items are searched recursively through their
 * configured items, suitcase items contribute their configured version, and terminate task items
 * add their linked version when requested.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Dependency
{
    public class CanvasItemDependencyCalculator : ICanvasItemDependencyCalculator
    {
        /// <summary>
        /// Always includes linked versions and then drops the items, so one version referenced by
        /// two different items appears twice.
        /// </summary>
        public IEnumerable<Guid> GetDirectDependentVersions(IEnumerable<CanvasItem> items)
        {
            return GetDirectDependentVersionsWithItem(items, true).Select(kvp => kvp.Value);
        }

        public IEnumerable<KeyValuePair<ImageItem, Guid>> GetDirectDependentVersionsWithItem(IEnumerable<CanvasItem> items, bool includeLinked)
        {
            // Nested items with a null list count as empty, and the pairs returned name the inner
            // items, not the subworkflow item itself.
            var includedWorkflowItemDependencies = items.OfType<SubworkflowItem>().Where(item => item.Configuration != null)
                                                        .SelectMany(item => GetDirectDependentVersionsWithItem(item.Configuration.Items ?? new List<CanvasItem>(), includeLinked));

            var suitcaseItemDependencies = includedWorkflowItemDependencies
                                            .Union(items.OfType<SuitcaseItem>().Where(item => item.Configuration != null)
                                                        .Select(item => new KeyValuePair<ImageItem, Guid>(item, item.Configuration.VersionIdentifier)));
            if (includeLinked)
            {
                // Terminate task items whose linked identifier is the empty Guid are skipped.
                return suitcaseItemDependencies.Union(
                    items.OfType<TerminateTaskItem>().Where(item => item.Configuration != null && item.Configuration.LinkedVersionIdentifier != Guid.Empty)
                         .Select(item => new KeyValuePair<ImageItem, Guid>(item, item.Configuration.LinkedVersionIdentifier)));
            }
            return suitcaseItemDependencies;
        }
    }
}
