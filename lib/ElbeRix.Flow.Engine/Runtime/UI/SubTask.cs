using System;
using ElbeRix.Flow.Engine.Context;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A task of a user step that runs the subworkflow of WorkflowVersion.
    /// OnFinishedSubworkflow is invoked when such a run ends.
    /// </summary>
    public abstract class SubTask
    {
        public string Text { get; set; }

        public string IconString { get; set; }

        public Guid WorkflowVersion { get; set; }

        public bool IsComplete { get; set; }

        public EventHandler OnFinishedSubworkflow;

        /// <summary>
        /// A new run of the sub-task's workflow, starting with the values the user step sees.
        /// </summary>
        public UserWorkflowExecution StartNew(IWorkflowSupplier workflowSupplier, ICanCreateExecutionContexts contextCreator, ITrinketSpace trinkets)
        {
            return new UserWorkflowExecution(WorkflowVersion, contextCreator, workflowSupplier, trinkets);
        }
    }
}
