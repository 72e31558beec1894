namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A sub-task started by a single action; CanRunSubTask tells whether it may run again.
    /// </summary>
    public class VerbSubTask : SubTask
    {
        public bool CanRunSubTask { get; set; } = true;
    }
}
