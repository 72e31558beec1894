namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step of a running workflow as the run reaches it.
    /// </summary>
    public abstract class WorkflowStepInstance
    {
    }
}
