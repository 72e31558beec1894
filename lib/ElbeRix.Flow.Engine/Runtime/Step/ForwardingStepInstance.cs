using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step that does nothing itself: the run goes straight on (entry points, pickups).
    /// </summary>
    public class ForwardingStepInstance : WorkflowStepInstance
    {
        public ForwardingStepInstance(WorkflowStep step)
            : base(step)
        {
        }
    }
}
