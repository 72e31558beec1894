namespace ElbeRix.Flow.Connector.TaskAuthorization
{
    /// <summary>
    /// What a task needs to be authorized for before it runs.
    /// </summary>
    public interface IAuthorizationRequirements
    {
    }
}
