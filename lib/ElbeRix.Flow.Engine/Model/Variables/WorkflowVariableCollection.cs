using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A plain variable space over a list of variables; a later variable of the same name hides
    /// an earlier one.
    /// </summary>
    [Serializable]
    public class WorkflowVariableCollection : IVariableSpace
    {
        private readonly List<WorkflowVariable> variables;

        public WorkflowVariableCollection(IEnumerable<WorkflowVariable> variables)
        {
            this.variables = variables.ToList();
        }

        public WorkflowVariableCollection(params WorkflowVariable[] variables) : this((IEnumerable<WorkflowVariable>)variables)
        {
        }

        public static WorkflowVariableCollection Empty() => new WorkflowVariableCollection(Enumerable.Empty<WorkflowVariable>());

        public WorkflowVariable GetVariable(string variableName)
        {
            return GetVariableOrNull(variableName) ?? throw new KeyNotFoundException("Unknown variable '" + variableName + "'.");
        }

        public WorkflowVariable GetVariableOrNull(string variableName)
        {
            for (int i = variables.Count - 1; i >= 0; i--)
                if (variables[i].Name == variableName)
                    return variables[i];
            return null;
        }

        public bool ContainsVariable(string variableName) => GetVariableOrNull(variableName) != null;

        public IEnumerator<WorkflowVariable> GetEnumerator() => variables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
