using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI;

namespace ElbeRix.Flow.Connector.Designer
{
    /// <summary>
    /// The connectors the designer can use for a workflow, including those an application package
    /// configures under a name of its own.
    /// </summary>
    public interface IConnectorProvider
    {
        IEnumerable<SharedApplicationPackageDesignerConnector> ApplicationPackageConnectorConfigurations { get; }

        /// <summary>
        /// The connectors workflows can use, each under its instance name.
        /// </summary>
        IEnumerable<SharedDesignerConnector> Configurations { get; }

        /// <summary>
        /// The names workflows use for the connectors.
        /// </summary>
        IEnumerable<string> InstanceNames { get; }

        /// <summary>
        /// The names of connectors that are expected but that the server does not have.
        /// </summary>
        Task<string[]> GetMissingConnectorsAsync();

        /// <summary>
        /// Reads the environment's connectors from the server again.
        /// </summary>
        void ReloadConnectors(bool silent, bool checkLicense);

        /// <summary>
        /// Reads the environment's custom properties from the server again.
        /// </summary>
        void ReloadCustomProperties(bool silent);

        /// <summary>
        /// The connector configured under the instance name, initialized; null when there is none.
        /// </summary>
        IFlowConnector GetConnectorByInstanceNameOrNull(string connectorInstanceName);

        /// <summary>
        /// The connector configured under the instance name; throws KeyNotFoundException when there is none.
        /// </summary>
        IFlowConnector GetConnectorByInstanceName(string connectorInstanceName);

        /// <summary>
        /// The species (connector type) of the connector configured under the instance name; throws
        /// KeyNotFoundException when there is none.
        /// </summary>
        string GetConnectorSpeciesByInstanceName(string connectorInstanceName);

        /// <summary>
        /// The designer side of the connector configured under the instance name; null when there is
        /// none or its type has no UI.
        /// </summary>
        IFlowConnectorUI GetConnectorUIByInstanceNameOrNull(string connectorInstanceName);

        /// <summary>
        /// The connector of that id, initialized; null when there is none.
        /// </summary>
        IFlowConnector GetConnectorByIdOrNull(System.Guid connectorId);
    }
}
