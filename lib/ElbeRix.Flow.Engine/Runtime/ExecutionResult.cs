namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// How moving a run forward went: success, or the failure of the step it stopped at.
    /// </summary>
    public class ExecutionResult
    {
        public static readonly ExecutionResult Success = new ExecutionResult(null);

        private ExecutionResult(ExecutionFailure failure)
        {
            Failure = failure;
        }

        public static ExecutionResult Failed(ExecutionFailure failure) => new ExecutionResult(failure);

        public ExecutionFailure Failure { get; }

        public bool IsFailure => Failure != null;

        public bool IsSuccess => Failure == null;
    }
}
