/*
 * Asynchronously builds a dependency tree from object identifiers, given the identifier of the
 * current object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Dependency
{
    interface IDependencyTreeFactory
    {
        Task<DependencyTree> CreateDependencyTree(IEnumerable<Guid> objectIdentifiers, Guid currentIdentifier);
    }
}
