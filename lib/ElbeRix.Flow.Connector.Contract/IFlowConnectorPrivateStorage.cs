namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// Storage that belongs to one connector instance.
    /// </summary>
    public interface IFlowConnectorPrivateStorage
    {
    }
}
