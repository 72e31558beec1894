/*
 * Registers the editor for connectors keyed "rest"; the direct cast throws InvalidCastException if
 * the instance is not a RestConnector.
 */
using ElbeRix.Flow.Connector.UI.Http.Rest;

namespace ElbeRix.Flow.Connector.UI
{
    [FlowConnectorUI("rest")]
    public class RestConnectorUI : IFlowConnectorUI
    {

        public IFlowConnectorTaskEditor CreateTaskEditor(IFlowConnector connectorInstance, IFlowConnectorPrivateStorage storage)
        {
            return new RestTaskEditor((RestConnector)connectorInstance);
        }

    }
}
