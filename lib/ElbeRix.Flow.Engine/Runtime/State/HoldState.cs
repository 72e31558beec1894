namespace ElbeRix.Flow.Engine.Runtime.State
{
    /// <summary>
    /// The state of a run holding at a join; it goes on only once CanContinue is set.
    /// </summary>
    public class HoldState : ExecutionState
    {
        public HoldState(ExecutionState state)
            : base(state.WorkflowVersion, state.Trinkets)
        {
            LastStepInstance = state.LastStepInstance;
        }

        public bool CanContinue { get; set; }
    }
}
