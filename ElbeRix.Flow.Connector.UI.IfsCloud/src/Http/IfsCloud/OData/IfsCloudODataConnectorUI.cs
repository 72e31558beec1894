/*
 * Registers, under the key "ifscloudodata", a UI whose only job is building the script editor for
 * a connector instance.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData;

namespace ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData
{
    [FlowConnectorUI("ifscloudodata")]
    public class IfsCloudODataConnectorUI : IFlowConnectorUI
    {
        public IFlowConnectorTaskEditor CreateTaskEditor(IFlowConnector connectorInstance, IFlowConnectorPrivateStorage storage)
        {
            // The cast throws if the instance is another connector type; storage is not used.
            return new IfsCloudODataTaskEditor((IfsCloudODataConnector)connectorInstance);
        }
    }
}
