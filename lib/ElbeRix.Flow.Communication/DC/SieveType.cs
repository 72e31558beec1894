namespace ElbeRix.Flow.Communication.DC
{
    /// <summary>
    /// How an inbox sieve picks tasks: by the workflow that started the process, or by the workflow
    /// the task belongs to.
    /// </summary>
    public enum SieveType
    {
        MasterWorkflow,
        Workflow
    }
}
