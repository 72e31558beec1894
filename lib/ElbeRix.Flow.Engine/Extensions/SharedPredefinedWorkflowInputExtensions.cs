using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class SharedPredefinedWorkflowInputExtensions
    {
        /// <summary>
        /// The start parameters a workflow with this predefined input receives, as a new collection
        /// the caller may change. The predefined input carries no parameters of its own yet, so the
        /// collection is empty.
        /// </summary>
        public static WorkflowVariableCollection StartParametersCollection(this SharedPredefinedWorkflowInput input)
        {
            return new WorkflowVariableCollection();
        }
    }
}
