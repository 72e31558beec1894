using System;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// Why a step failed: the step and the error, with a text to show the user.
    /// </summary>
    public class ExecutionFailure
    {
        public ExecutionFailure(WorkflowStep step, Exception exception)
        {
            Step = step;
            Exception = exception;
        }

        public WorkflowStep Step { get; }

        public Exception Exception { get; }

        public string DisplayText => "Step '" + Step + "' failed: " + Exception.Message;
    }
}
