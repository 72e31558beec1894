/*
 * Creates the Database connector's task editor; the given connector must be a DatabaseConnector,
 * or the cast throws InvalidCastException.
 */
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI;

namespace ElbeRix.Flow.Connector.UI
{
	[FlowConnectorUI("Database")]
	public class DatabaseConnectorUI : IFlowConnectorUI
	{
		public IFlowConnectorTaskEditor CreateTaskEditor(IFlowConnector connectorInstance, IFlowConnectorPrivateStorage storage)
		{
			return new DatabaseCommandEditor((DatabaseConnector)connectorInstance);
		}
	}
}
