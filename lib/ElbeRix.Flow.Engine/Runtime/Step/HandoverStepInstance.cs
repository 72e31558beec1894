using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// The point where a run hands its work over to another lane.
    /// </summary>
    public class HandoverStepInstance : WorkflowStepInstance
    {
        public HandoverStepInstance(HandoverStep step)
            : base(step)
        {
        }

        public HandoverStep HandoverStep => (HandoverStep)Step;
    }
}
