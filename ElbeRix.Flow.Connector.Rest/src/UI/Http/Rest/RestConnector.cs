/*
 * Connector entry point for REST tasks: Initialize records only the instance name and connector
 * id, and ParseTask turns each task XML element into a RestConnectorTask. It declares no
 * configuration keys, needs no authentication, caches no tasks and returns configuration
 * dictionaries unchanged for JSON export.
 */
using ElbeRix.Flow.Connector;
using System;
using System.Collections.Generic;
using System.Xml.Linq;


namespace ElbeRix.Flow.Connector.UI.Http.Rest

{
    public class RestConnector : IFlowConnector
    {
        public void Initialize(IReadOnlyDictionary<string, string> configuration, IFlowConnectorPrivateStorage storage, string instanceName, Guid? connectorId)
        {
            InstanceName = instanceName;
            ConnectorId = connectorId;
        }

        public bool HasCachableTasks => false;

        public string InstanceName { get; private set; }
        public Guid? ConnectorId { get; private set; }

        public bool RequiresAuthentication => false;

        /// <summary>
        /// Throws InvalidOperationException for any arguments; with RequiresAuthentication false
        /// there are no credentials to check.
        /// </summary>
        public bool TestCredentials(string user, string password)
            => throw new InvalidOperationException("You cannot call TestCredentials on the rest connector.");

        public IFlowConnectorTask ParseTask(XElement element)
            => new RestConnectorTask(element);



        public IEnumerable<ConnectorConfigurationKey> ConfigurationKeys
            => new List<ConnectorConfigurationKey>() ;

        /// <summary>
        /// Returns the same dictionary instance rather than a copy, so later changes by the caller
        /// also change the input.
        /// </summary>
        public Dictionary<string, string> ConfigurationForJsonExport(Dictionary<string, string> configuration)
            => configuration;

        public Dictionary<string, string> AuthConfigurationForJsonExport(Dictionary<string, string> configuration)
            => configuration;

        public Dictionary<string, string> GetClientCredentials()
        {
            return new Dictionary<string, string>();
        }
    }
}
