using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class SharedWorkflowOutputTypeExtensions
    {
        /// <summary>
        /// What the workflow's output variables lack for the output type, one message each. The
        /// output type asks for no variables of its own yet, so there is nothing to lack.
        /// </summary>
        public static IEnumerable<string> OutputVariableCollectionErrors(this SharedWorkflowOutputType outputType, WorkflowVariableCollection outputVariables)
        {
            return Enumerable.Empty<string>();
        }
    }
}
