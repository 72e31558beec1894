/*
 * Builds a display tree of reverse dependencies. The root is the current object, and each given
 * object becomes a child. Below each child, the objects that directly depend on it are added
 * recursively, with type and display name from the presenter. Nodes are filled one after another,
 * one reverse-dependency query per node.
 */
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Dependency
{
    internal class DependencyTreeFactory : IDependencyTreeFactory
    {
        private readonly IWorkflowDocumentPresenter presenter;
        private readonly IDependencyCalculator dependencyCalculator;

        public DependencyTreeFactory(IWorkflowDocumentPresenter presenter, IDependencyCalculator dependencyCalculator)
        {
            this.presenter = presenter;
            this.dependencyCalculator = dependencyCalculator;
        }

        public async Task<DependencyTree> CreateDependencyTree(IEnumerable<Guid> objectIdentifiers, Guid currentIdentifier)
        {
            var currentIdentifierType = presenter.GetMetaData(currentIdentifier).Type;
            var currentIdentifierDisplayName = presenter.GetDisplayName(currentIdentifier);
            var dependencyTree = new DependencyTree(currentIdentifier, currentIdentifierType, currentIdentifierDisplayName, new List<DependencyTree>(), null);
            foreach (var ob in objectIdentifiers)
            {
                var type = presenter.GetMetaData(ob).Type;
                var displayName = presenter.GetDisplayName(ob);
                var child = new DependencyTree(ob, type, displayName, new List<DependencyTree>(), dependencyTree);
                dependencyTree.Children.Add(child);
                await FillDependencyTree(ob, child);
            }
            return dependencyTree;
        }

        /// <summary>
        /// Depth-first, awaited in sequence, so siblings are filled only after the previous subtree
        /// is complete.
        /// </summary>
        private async Task FillDependencyTree(Guid objectIdentifier, DependencyTree dependencyTree)
        {
            // Only direct reverse dependencies are fetched here; the tree's depth supplies the
            // transitive chain.
            var superiorObjects = await dependencyCalculator.GetReverseDependencies(objectIdentifier, false);
            if (superiorObjects.Any())
            {
                foreach (var superiorObjectIdentifier in superiorObjects)
                {
                    var type = presenter.GetMetaData(superiorObjectIdentifier).Type;
                    var displayName = presenter.GetDisplayName(superiorObjectIdentifier);
                    var childTree = new DependencyTree(superiorObjectIdentifier, type, displayName, new List<DependencyTree>(), dependencyTree);
                    // When ContainsParent reports the identifier for this node, a typeless
                    // placeholder leaf is added instead and no recursion follows, which ends that
                    // branch at the repeated object. The prepared childTree is then discarded.
                    if (dependencyTree.ContainsParent(superiorObjectIdentifier))
                    {
                        dependencyTree.Children.Add(new DependencyTree(superiorObjectIdentifier, null, $"(Linkes back to '{displayName}')", new List<DependencyTree>(), dependencyTree));
                        continue;
                    }
                    dependencyTree.Children.Add(childTree);
                    await FillDependencyTree(superiorObjectIdentifier, childTree);
                }
            }
        }
    }
}
