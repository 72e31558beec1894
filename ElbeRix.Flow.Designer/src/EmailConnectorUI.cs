using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI;

namespace ElbeRix.Flow.Designer
{
    /// <summary>
    /// The designer side of the e-mail connector: edits its send-e-mail tasks.
    /// </summary>
    [FlowConnectorUI("Email")]
    public class EmailConnectorUI : IFlowConnectorUI
    {
        public IFlowConnectorTaskEditor CreateTaskEditor(IFlowConnector connectorInstance, IFlowConnectorPrivateStorage storage)
        {
            return new EmailTaskEditor();
        }
    }
}
