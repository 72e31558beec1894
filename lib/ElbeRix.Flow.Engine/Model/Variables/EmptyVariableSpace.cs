/*
 * Gives a variable space that holds nothing, shared through one instance. Every lookup misses, and
 * enumeration yields no variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable space without variables, for editors that offer none.
    /// </summary>
    [Serializable]
    public sealed class EmptyVariableSpace : IVariableSpace
    {
        /// <summary>
        /// The constructor is private, so this field is the only instance.
        /// </summary>
        public static readonly EmptyVariableSpace Instance = new EmptyVariableSpace();

        private EmptyVariableSpace()
        {
        }

        public WorkflowVariable GetVariable(string variableName)
        {
            // Throws even for null, which keeps the IVariableSpace rule that an unknown name
            // throws KeyNotFoundException.
            throw new KeyNotFoundException("Unknown variable '" + variableName + "'.");
        }

        public WorkflowVariable GetVariableOrNull(string variableName) => null;

        public bool ContainsVariable(string variableName) => false;

        public IEnumerator<WorkflowVariable> GetEnumerator() => Enumerable.Empty<WorkflowVariable>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
