using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Framework.Util;
using static ElbeRix.Framework.Util.Actually;
using static ElbeRix.Framework.Util.MaybeExtensions;
using static ElbeRix.Framework.Util.EitherExtensions;

namespace ElbeRix.Flow.Designer.Dependency
{
    /// <summary>
    /// Sorts a list of nodes in an order they can be safely executed based on their dependencies.
    ///
    /// This class uses the topological sort algorithm to achieve this.
    /// </summary>
    public class TopologicalSorter
    {
        private readonly int _count;
        // Adjacency table between pairs of nodes.
        private readonly bool[,] _edges;
        /// <summary>
        /// Nodes are added when entered and never removed. _visited is checked first, so only a
        /// node still on the current path reaches this set twice.
        /// </summary>
        private readonly HashSet<int> _visiting;
        private readonly HashSet<int> _visited;
        /// <summary>
        /// Post-order puts dependencies before their dependents, so this list is already the
        /// execution order and needs no reversal.
        /// </summary>
        private readonly List<int> _sorted;

        /// <summary>
        /// edges[a, b] means node a depends on node b.
        /// </summary>
        private TopologicalSorter(int count, bool[,] edges)
        {
            _count = count;
            _edges = edges;
            _visiting = new HashSet<int>(count);
            _visited = new HashSet<int>(count);
            _sorted = new List<int>(count);
        }

        /// <summary>
        /// Gets the ordering of indices from DFS.
        /// </summary>
        /// <returns>The ordering of indices, or the index where a cyclical dependency was found.</returns>
        private Either<List<int>, int> GetOrdering()
        {
            // Visiting every node as a root covers disconnected nodes. The first cycle found stops
            // the whole sort.
            for (int u = 0; u < _count; u++)
            {
                if (Visit(u).TryGetValue(out int index))
                {
                    return new Either<List<int>, int>(index);
                }
            }

            return new Either<List<int>, int>(_sorted);
        }

        /// <summary>
        /// The "visit" phase of the DFS.
        /// </summary>
        /// <param name="node">The node which to visit.</param>
        private IMaybe<int> Visit(int node)
        {
            if (_visited.Contains(node))
            {
                return No<int>();
            }

            // A node entered again before it finished is on the current path, so it closes a
            // cycle. A self-dependency is caught here as well.
            if (!_visiting.Add(node))
            {
                return node.ToSome();
            }

            // Visit all outbound links.
            for (int next = 0; next < _count; next++)
            {
                // Recursion depth equals the longest dependency chain. Each node scans a whole row
                // of the n-by-n table.
                if (_edges[node, next] && Visit(next).TryGetValue(out int index))
                {
                    return index.ToSome();
                }
            }

            // Mark as fully visited.
            _visited.Add(node);
            // Add to the post-order.
            _sorted.Add(node);
            return No<int>();
        }

        /// <summary>
        /// The main DFS-based topologsort function
        /// </summary>
        /// <param name="nodes">The nodes to sort.</param>
        /// <param name="getKey">Computes the key out of given node.</param>
        /// <param name="getDependencies">Gets the collection of dependent keys from the given node.</param>
        /// <returns>The sorted list of nodes or the node where the cyclical dependency occurred.</returns>
        public static Either<List<T>, T> Sort<T, TKey>(
            IReadOnlyList<T> nodes,
            Func<T, IMaybe<TKey>> getKey,
            Func<T, IEnumerable<TKey>> getDependencies)
        {
            var sorter = CreateSorter(nodes, getKey, getDependencies);

            return sorter
                .GetOrdering()
                .Bimap(
                    order => order.Select(index => nodes[index]).ToList(),
                    index => nodes[index]);
        }

        private static TopologicalSorter CreateSorter<T, TKey>(
            IReadOnlyList<T> nodes,
            Func<T, IMaybe<TKey>> getKey,
            Func<T, IEnumerable<TKey>> getDependencies)
        {
            // Maps each key to the index of the node that produces it. With duplicate keys the
            // last node wins.
            var edges = new Dictionary<TKey, int>();
            // The table is n by n, so 100 nodes use 10,000 flags.
            var isLinked = new bool[nodes.Count, nodes.Count];

            foreach ((T node, int index) in nodes.Select((x, i) => (x, i)))
            {
                if (getKey(node).TryGetValue(out TKey key))
                {
                    edges[key] = index;
                }
            }

            foreach ((T node, int index) in nodes.Select((x, i) => (x, i)))
            {
                foreach (TKey dependentKey in getDependencies(node))
                {
                    // Keys that no node produces come from outside the list and add no edge.
                    if (edges.TryGetValue(dependentKey, out int dependentIndex))
                    {
                        isLinked[index, dependentIndex] = true;
                    }
                }
            }

            return new TopologicalSorter(nodes.Count, isLinked);
        }
    }
}
