/*
 * A connector with no configuration keys, no authentication and no client credentials. It records
 * only its instance name and id, and turns each task's XML element into an
 * IfsCloudODataConnectorTask. The export methods pass configuration through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElbeRix.Flow.Connector;

namespace ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData
{
    public class IfsCloudODataConnector : IFlowConnector
    {
        public bool HasCachableTasks => false;

        public string InstanceName { get; private set; }

        public Guid? ConnectorId { get; private set; }

        public bool RequiresAuthentication => false;

        /// <summary>
        /// The configuration and storage arguments are ignored; only the name and id are kept.
        /// </summary>
        public void Initialize(IReadOnlyDictionary<string, string> configuration, IFlowConnectorPrivateStorage storage, string instanceName, Guid? connectorId)
        {
            InstanceName = instanceName;
            ConnectorId = connectorId;
        }

        public bool TestCredentials(string user, string password)
        {
            // RequiresAuthentication is false, so this path is refused outright instead of
            // checking anything.
            throw new InvalidOperationException("You cannot call TestCredentials on the IFS OData connector.");
        }

        public IFlowConnectorTask ParseTask(XElement element)
        {
            return new IfsCloudODataConnectorTask(element);
        }

        public IEnumerable<ConnectorConfigurationKey> ConfigurationKeys => new List<ConnectorConfigurationKey>();

        public Dictionary<string, string> ConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            // Returns the caller's own dictionary instance, so changes to the result affect the
            // input.
            return configuration;
        }

        public Dictionary<string, string> AuthConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            return configuration;
        }

        public Dictionary<string, string> GetClientCredentials()
        {
            return new Dictionary<string, string>();
        }
    }
}
