namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step of a swimlane that the user can keep pinned beside the run as it goes on.
    /// </summary>
    public class PinnedStepInstance : WorkflowStepInstance
    {
    }
}
