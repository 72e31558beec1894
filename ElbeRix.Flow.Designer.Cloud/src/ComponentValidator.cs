/*
 * Walks the direct component usages reachable from a component, depth first, carrying an immutable
 * set of the ids already on the current path so that cycles end. FindBrokenComponents type-checks
 * each usage with the caller's sat function, and ForAllComponents applies a function to every
 * asset it reaches. Both yield lazily and ignore ids absent from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ElbeRix.Flow.Designer.Cloud
{
    public static class ComponentValidator
    {
        public static IEnumerable<ComponentIncompatibility> FindBrokenComponents(
            Asset component, IReadOnlyDictionary<Guid, Asset> allComponents, Func<string, string, bool> sat)
        {
            return FindBrokenComponents(component, allComponents, sat, ImmutableHashSet<Guid>.Empty);
        }

        private static IEnumerable<ComponentIncompatibility> FindBrokenComponents(
            Asset component, IReadOnlyDictionary<Guid, Asset> allComponents, Func<string, string, bool> sat, ImmutableHashSet<Guid> visited)
        {
            // The visited set is per path, not global. If A uses B and C, and both use D, then D
            // is checked under each, so the same incompatibility can be reported twice.
            foreach (var used in component.Components.Where(c => !c.UsedIndirectly))
            {
                if (allComponents.TryGetValue(used.ComponentId, out var c))
                {
                    if (visited.Contains(c.Id))
                        break;

                    // sat receives the supplied type first and the expected type second: the
                    // offered parameter against the consumed parameter type here, then the
                    // consumed result type against the required result.
                    if (!sat(used.OfferedParameterType, c.ParameterType))
                        yield return new ComponentIncompatibility(component.Name, c.Name, IncompabilityEnd.Input);

                    if (!sat(c.ResultType, used.RequiredResultType))
                        yield return new ComponentIncompatibility(component.Name, c.Name, IncompabilityEnd.Output);

                    foreach (var w in FindBrokenComponents(c, allComponents, sat, visited.Add(c.Id)))
                        yield return w;
                }
            }
        }

        public static IEnumerable<T> ForAllComponents<T>(
            Asset component, IReadOnlyDictionary<Guid, Asset> allComponents, Func<Asset, T> func)
        {
            return ForAllComponents(component, func, allComponents, ImmutableHashSet<Guid>.Empty);
        }

        private static IEnumerable<T> ForAllComponents<T>(
            Asset component, Func<Asset, T> func, IReadOnlyDictionary<Guid, Asset> allComponents, ImmutableHashSet<Guid> visited)
        {
            // The root is yielded first, in pre-order. Its id is not in the initial set, so a
            // cycle back to it yields it once more: for A uses B uses A, the results are A, B, A.
            yield return func(component);
            foreach (var used in component.Components.Where(c => !c.UsedIndirectly))
            {
                if (!visited.Contains(used.ComponentId) && allComponents.TryGetValue(used.ComponentId, out var c))
                {
                    foreach (var w in ForAllComponents(c, func, allComponents, visited.Add(c.Id)))
                        yield return w;
                }
            }
        }
    }
}
