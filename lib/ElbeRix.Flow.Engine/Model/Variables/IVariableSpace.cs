using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The variables known at a point of a workflow, by name.
    /// </summary>
    public interface IVariableSpace : IEnumerable<WorkflowVariable>
    {
        /// <summary>
        /// A name that is not in the space throws KeyNotFoundException.
        /// </summary>
        WorkflowVariable GetVariable(string variableName);

        WorkflowVariable GetVariableOrNull(string variableName);

        bool ContainsVariable(string variableName);
    }
}
