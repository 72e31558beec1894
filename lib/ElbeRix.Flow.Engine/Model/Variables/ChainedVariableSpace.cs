using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// Two variable spaces seen as one: a name is looked up in the first space, then in the
    /// second, so the first hides variables of the same name in the second. Names in the
    /// excluded set are hidden in both.
    /// </summary>
    [Serializable]
    public class ChainedVariableSpace : IVariableSpace
    {
        private readonly IVariableSpace first;
        private readonly IVariableSpace second;
        private readonly HashSet<string> excluded;

        public ChainedVariableSpace(IVariableSpace first, IVariableSpace second, IEnumerable<string> excluded = null)
        {
            this.first = first;
            this.second = second;
            this.excluded = new HashSet<string>(excluded ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// The space searched first.
        /// </summary>
        protected IVariableSpace Inner => first;

        /// <summary>
        /// The space searched second, which the first one hides.
        /// </summary>
        public IVariableSpace Outer => second;

        public WorkflowVariable GetVariable(string variableName)
        {
            return GetVariableOrNull(variableName) ?? throw new KeyNotFoundException("Unknown variable '" + variableName + "'.");
        }

        public WorkflowVariable GetVariableOrNull(string variableName)
        {
            if (excluded.Contains(variableName))
                return null;
            return first.GetVariableOrNull(variableName) ?? second?.GetVariableOrNull(variableName);
        }

        public bool ContainsVariable(string variableName) => GetVariableOrNull(variableName) != null;

        public IEnumerator<WorkflowVariable> GetEnumerator()
        {
            var seen = new HashSet<string>(excluded);
            foreach (var variable in first.Concat(second ?? Enumerable.Empty<WorkflowVariable>()))
                if (seen.Add(variable.Name))
                    yield return variable;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
