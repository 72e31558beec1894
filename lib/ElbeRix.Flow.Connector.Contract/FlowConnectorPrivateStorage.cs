namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// The designer's private storage for a connector: it belongs to the connector it was made for.
    /// </summary>
    public class FlowConnectorPrivateStorage : IFlowConnectorPrivateStorage
    {
        public FlowConnectorPrivateStorage(IFlowConnector connector)
        {
            Connector = connector;
        }

        public IFlowConnector Connector { get; }
    }
}
