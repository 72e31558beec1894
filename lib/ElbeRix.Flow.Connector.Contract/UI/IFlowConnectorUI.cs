namespace ElbeRix.Flow.Connector.UI
{
    /// <summary>
    /// The designer side of a connector type: makes the editor for its tasks.
    /// </summary>
    public interface IFlowConnectorUI
    {
        IFlowConnectorTaskEditor CreateTaskEditor(IFlowConnector connectorInstance, IFlowConnectorPrivateStorage storage);
    }
}
