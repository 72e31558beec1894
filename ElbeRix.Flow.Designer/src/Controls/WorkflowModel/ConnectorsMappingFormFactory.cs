using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Forms.ConnectorsMapping
{
    /// <summary>
    /// Builds the connector mapping dialog of a workflow, already bound to the steps that use
    /// connectors.
    /// </summary>
    internal static class ConnectorsMappingFormFactory
    {
        public static async Task<WorkflowConnectorsMappingForm> GetWorkflowConnectorsMappingForm(IEnumerable<ImageItem> stepsThatUseConnectors, IConnectorProvider connectorProvider)
        {
            var form = new WorkflowConnectorsMappingForm();
            await form.Bind(stepsThatUseConnectors, connectorProvider);
            return form;
        }
    }
}
