namespace ElbeRix.Flow.Connector.TaskAuthorization
{
    /// <summary>
    /// The authorization settings of a connector instance that a task's requirements depend on.
    /// </summary>
    public interface IAuthorizationConfiguration
    {
    }
}
