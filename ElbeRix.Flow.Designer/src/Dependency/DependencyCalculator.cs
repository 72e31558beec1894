/*
 * Answers which workflow versions a canvas depends on and which server objects depend on a given
 * object. Both run on the thread pool. Forward lookups start from the direct versions found on the
 * canvas items and can be widened through the presenter. Reverse lookups either ask the presenter
 * for the transitive answer, or, for direct ones, check each superior version. A version's
 * recorded dependency list is used when present; otherwise the version's data is downloaded,
 * deserialized and scanned with the forward lookup.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Dependency
{
    public class DependencyCalculator : IDependencyCalculator
    {
        private readonly ICoreOperationBasePresenter coreOperationBasePresenter;
        private readonly IWorkflowSerializer workflowSerializer;
        private readonly ICanvasItemDependencyCalculator canvasItemDependencyCalculator;

        public DependencyCalculator(ICoreOperationBasePresenter coreOperationBasePresenter, IWorkflowSerializer workflowSerializer, ICanvasItemDependencyCalculator canvasItemDependencyCalculator)
        {
            this.coreOperationBasePresenter = coreOperationBasePresenter;
            this.workflowSerializer = workflowSerializer;
            this.canvasItemDependencyCalculator = canvasItemDependencyCalculator;
        }

        /// <summary>
        /// The direct set includes linked versions; with transitive set, the presenter expands it
        /// and its result is returned in its place.
        /// </summary>
        public Task<IEnumerable<Guid>> GetDependencies(IEnumerable<CanvasItem> canvasItems, bool includeTransitiveDependencies)
        {
            return Task.Run(async () =>
            {
                var directDependencySet = canvasItemDependencyCalculator.GetDirectDependentVersions(canvasItems);
                if (!includeTransitiveDependencies)
                {
                    return directDependencySet;
                }
                return await coreOperationBasePresenter.GetAllVersionDependenciesAsync(directDependencySet);
            });
        }

        public Task<IEnumerable<Guid>> GetReverseDependencies(Guid serverObjectId, bool includeTransitiveDependencies)
        {
            return Task.Run(async () =>
            {
                if (includeTransitiveDependencies)
                {
                    return coreOperationBasePresenter.GetSuperiorObjectIdentifiers(serverObjectId);
                }

                var serverObject = coreOperationBasePresenter.GetServerObject(serverObjectId);
                var superiorVersions = coreOperationBasePresenter.GetSuperiorVersions(serverObjectId);
                // A version is kept when any identifier on its recorded list is one of the
                // object's versions, e.g. the object owns versions A and B, and a list of [C, B]
                // matches on B.
                var allSuperiorVersionsWithDependencies = new List<Flow.Communication.DC.WorkflowAdministration.SharedFlowServerObjectVersion>(superiorVersions.Where(v => v.DirectDependenciesOrNull != null && v.DirectDependenciesOrNull.Any(g1 => serverObject.Versions.Any(v2 => v2.VersionIdentifier == g1))));
                // Only a null list triggers recomputation; a non-null empty list matches nothing
                // in either step.
                var allSuperiorVersionsWithoutDependencies = superiorVersions.Where(v => v.DirectDependenciesOrNull == null);
                foreach (var superiorVersion in allSuperiorVersionsWithoutDependencies)
                {
                    var serializedData = await coreOperationBasePresenter.GetVersionDataAsync(superiorVersion.VersionIdentifier);
                    var deserializedData = workflowSerializer.DeserializeContainer(serializedData);
                    // Recomputes direct dependencies only, from the deserialized items of that
                    // superior version.
                    var versionDependencies = await GetDependencies(deserializedData.Items, false);
                    // Each dependency version is mapped back to its owning object, and unknown
                    // versions yield null and never match.
                    if (versionDependencies.Any(v => coreOperationBasePresenter.GetServerObjectFromVersionIdentifier(v)?.Identifier == serverObjectId))
                    {
                        allSuperiorVersionsWithDependencies.Add(superiorVersion);
                    }
                }
                // Yields one identifier per matching version, so an object with several matching
                // versions is repeated.
                return allSuperiorVersionsWithDependencies.Select(v => v.ServerObjectIdentifier);
            });
        }
    }
}
