namespace ElbeRix.Flow.Designer.Analysis
{
    public enum WorkflowProblemSeverity
    {
        /// <summary>
        /// Blocker stops debug compilation and, through the short constructor, also runtime
        /// compilation by default.
        /// </summary>
        Blocker,
        /// <summary>
        /// Execution can continue, but it can cause exceptions or such and should be fixed immediately, do really not ignore this (this will allow runtime).
        /// </summary>
        Warning,
    }
}
