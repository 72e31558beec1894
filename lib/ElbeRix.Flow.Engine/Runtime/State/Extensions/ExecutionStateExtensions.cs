using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.State.Extensions
{
    public static partial class ExecutionStateExtensions
    {
        /// <summary>
        /// The step the run reached last; null before it reached any.
        /// </summary>
        public static WorkflowStep LastStep(this ExecutionState state) => state.LastStepInstance?.Step;

        public static bool IsHold(this ExecutionState state) => state is HoldState;

        public static HoldState AsHold(this ExecutionState state) => (HoldState)state;
    }
}
