/*
 * Asynchronously computes dependency identifiers, either forward from a set of canvas items or in
 * reverse from one server object; each form can optionally follow transitive dependencies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Dependency
{
    public interface IDependencyCalculator
    {
        // for responsiveness, make this an async method
        Task<IEnumerable<Guid>> GetDependencies(IEnumerable<CanvasItem> canvasItems, bool includeTransitiveDependencies);

        Task<IEnumerable<Guid>> GetReverseDependencies(Guid serverObjectId, bool includeTransitiveDependencies);
    }
}
