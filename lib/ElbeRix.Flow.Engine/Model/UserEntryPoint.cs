namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The start of a workflow that a user runs.
    /// </summary>
    public class UserEntryPoint : WorkflowEntryPoint
    {
        public UserEntryPoint(Workflow workflow)
            : base(workflow)
        {
        }
    }
}
