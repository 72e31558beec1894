using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// One variable handed to an included workflow (a sub-task or dependent version): its name and
    /// type there, the expression that gives its value, and the mappings of its members.
    /// </summary>
    [Serializable]
    public class VariableMapping
    {
        public string VariableName { get; set; }

        /// <summary>
        /// The name shown for the mapping; the variable's name unless one is set.
        /// </summary>
        public string DisplayName
        {
            get => displayName ?? VariableName;
            set => displayName = value;
        }

        private string displayName;

        public WorkflowVariable.VariableType VariableType { get; set; }

        public string MappingExpression { get; set; }

        public List<VariableMapping> Childs { get; set; } = new List<VariableMapping>();

        /// <summary>
        /// A mapping for the variable with no expression yet; complex variables get one child per member.
        /// </summary>
        public static VariableMapping FromWorkflowVariable(WorkflowVariable variable)
        {
            return new VariableMapping
            {
                VariableName = variable.Name,
                VariableType = variable.Type,
                MappingExpression = string.Empty,
                Childs = (variable as ComplexVariable)?.Members.Values.Select(FromWorkflowVariable).ToList() ?? new List<VariableMapping>()
            };
        }
    }
}
