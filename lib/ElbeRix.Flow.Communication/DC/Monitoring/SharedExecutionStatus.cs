namespace ElbeRix.Flow.Communication.DC.Monitoring
{
    /// <summary>
    /// Where a monitored task stands: a running task can be reassigned, a waiting or removed one
    /// cannot.
    /// </summary>
    public enum SharedExecutionStatus
    {
        Running,

        Waiting,

        Removed,
    }
}
