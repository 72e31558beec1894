/*
 * Keeps the mappings of one included workflow as an ordered list that can be extended or trimmed
 * in batches. Duplicates are allowed, and order is kept on both add and remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The variable mappings of one included workflow, in order.
    /// </summary>
    [Serializable]
    public class VariableMappingCollection : IEnumerable<VariableMapping>
    {
        private readonly List<VariableMapping> mappings;

        public VariableMappingCollection()
        {
            mappings = new List<VariableMapping>();
        }

        public VariableMappingCollection(IEnumerable<VariableMapping> mappings)
        {
            // Copies the input, so later changes to the source sequence do not reach this
            // collection.
            this.mappings = mappings.ToList();
        }

        /// <summary>
        /// Returns a new instance on each call, so adding to one empty collection does not affect
        /// another.
        /// </summary>
        public static VariableMappingCollection Empty() => new VariableMappingCollection();

        public IReadOnlyList<VariableMapping> Mappings => mappings;

        /// <summary>
        /// The input is materialised first, so a lazy query over this same collection is not still
        /// being read while the list grows.
        /// </summary>
        public void Add(IEnumerable<VariableMapping> mappings) => this.mappings.AddRange(mappings.ToList());

        public void Remove(IEnumerable<VariableMapping> mappings)
        {
            // The snapshot lets the caller pass a query over this collection. Each item removes
            // only its first occurrence, compared by reference since VariableMapping does not
            // override equality, and items not present are ignored.
            foreach (var mapping in mappings.ToList())
                this.mappings.Remove(mapping);
        }

        public IEnumerator<VariableMapping> GetEnumerator() => mappings.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
