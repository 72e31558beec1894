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

        /// <summary>
        /// Variables given by name only are text.
        /// </summary>
        public WorkflowVariableCollection(string variableName) : this(new[] { variableName })
        {
        }

        public WorkflowVariableCollection(IEnumerable<string> variableNames) : this(variableNames.Select(n => (WorkflowVariable)SimpleVariable.Text(n)))
        {
        }

        public static WorkflowVariableCollection Empty() => new WorkflowVariableCollection(Enumerable.Empty<WorkflowVariable>());

        /// <summary>
        /// The variables (by name) that every space holds, taken from the first; none when there
        /// are no spaces.
        /// </summary>
        public static WorkflowVariableCollection Intersect(IEnumerable<IVariableSpace> spaces)
        {
            var all = (spaces ?? Enumerable.Empty<IVariableSpace>()).ToList();
            if (all.Count == 0)
            {
                return Empty();
            }

            return new WorkflowVariableCollection(all[0].Where(v => all.Skip(1).All(s => s.ContainsVariable(v.Name))).ToList());
        }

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

        /// <summary>
        /// Adds the variable at the end, so it hides an earlier one of the same name.
        /// </summary>
        public void Add(WorkflowVariable variable) => variables.Add(variable);

        public void AddRange(IEnumerable<WorkflowVariable> variables) => this.variables.AddRange(variables);

        public IEnumerator<WorkflowVariable> GetEnumerator() => variables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
