using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector;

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
    }
}
