using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class SharedPredefinedWorkflowInputExtensions
    {
        /// <summary>
        /// What the workflow's output variables lack for the predefined input, one message each.
        /// The predefined input asks for no variables of its own yet, so there is nothing to lack.
        /// </summary>
        public static IEnumerable<string> OutputVariableCollectionErrors(this SharedPredefinedWorkflowInput input, WorkflowVariableCollection outputVariables)
        {
            return Enumerable.Empty<string>();
        }
    }
}
