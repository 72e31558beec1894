using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step of a swimlane that the user can keep pinned beside the run as it goes on.
    /// </summary>
    public class PinnedStepInstance : WorkflowStepInstance
    {
        public PinnedStepInstance(PinnedStep step)
            : base(step)
        {
        }
    }
}
