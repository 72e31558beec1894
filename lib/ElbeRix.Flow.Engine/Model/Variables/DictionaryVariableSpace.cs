using System.Collections;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable space that reads a dictionary of variables by name. It keeps the dictionary
    /// itself, not a copy, so variables added to the dictionary later are seen at once.
    /// </summary>
    public class DictionaryVariableSpace : IVariableSpace
    {
        private readonly IDictionary<string, WorkflowVariable> variables;

        public DictionaryVariableSpace(IDictionary<string, WorkflowVariable> variables)
        {
            this.variables = variables;
        }

        public WorkflowVariable GetVariable(string variableName)
        {
            return GetVariableOrNull(variableName) ?? throw new KeyNotFoundException("Unknown variable '" + variableName + "'.");
        }

        public WorkflowVariable GetVariableOrNull(string variableName)
        {
            return variableName != null && variables.TryGetValue(variableName, out var variable) ? variable : null;
        }

        public bool ContainsVariable(string variableName) => GetVariableOrNull(variableName) != null;

        public IEnumerator<WorkflowVariable> GetEnumerator() => variables.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
