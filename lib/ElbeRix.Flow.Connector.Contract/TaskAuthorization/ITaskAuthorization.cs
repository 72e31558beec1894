namespace ElbeRix.Flow.Connector.TaskAuthorization
{
    /// <summary>
    /// An authorization the running workflow holds for a task (for instance a token for the
    /// service the task calls).
    /// </summary>
    public interface ITaskAuthorization
    {
    }
}
