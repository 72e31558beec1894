using System;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// Raised when a run reaches a step whose work is a script (an assignment, a script, a
    /// condition): the engine holds no script interpreter to run it with.
    /// </summary>
    public class ScriptInterpreterRequiredException : NotSupportedException
    {
        public ScriptInterpreterRequiredException(WorkflowStep step)
            : base($"Step '{step}' runs a script, and this engine has no script interpreter.")
        {
        }
    }
}
