/*
 * Finds the version identifiers that canvas items depend on directly, either as plain Guids or
 * paired with the image item that refers to each one, optionally including linked items.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Dependency
{
    public interface ICanvasItemDependencyCalculator
    {
        IEnumerable<Guid> GetDirectDependentVersions(IEnumerable<CanvasItem> items);
        IEnumerable<KeyValuePair<ElbeRix.Flow.Designer.CanvasItems.ImageItem, Guid>> GetDirectDependentVersionsWithItem(IEnumerable<CanvasItem> items, bool includeLinked);
    }
}
