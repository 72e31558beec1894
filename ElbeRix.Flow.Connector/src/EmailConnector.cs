/*
 * Exposes the e-mail connector to the flow engine. Initialize turns the raw key/value settings
 * into an EMailConnectorConfiguration, and ParseTask hands that one configuration to each
 * EmailConnectorTask. The export methods strip secrets from a settings dictionary. Initialize must
 * run first, because ParseTask and RequiresAuthentication read the configuration it sets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector
{
    public class EmailConnector :IFlowConnector
    {
        public EMailConnectorConfiguration EMailConnectorParameters { get; private set; }

        public void Initialize(IReadOnlyDictionary<string, string> configuration, IFlowConnectorPrivateStorage storage, string instanceName, Guid? connectorId)
        {
            EMailConnectorParameters = ConnectorConfiguration.FromDictionary<EMailConnectorConfiguration>(configuration);
            InstanceName = instanceName;
            ConnectorId = connectorId;
        }

        public bool HasCachableTasks { get { return false; } }

        public Guid? ConnectorId { get; private set; }

        public bool RequiresAuthentication { get { return EMailConnectorParameters.RequiresAuthentication; } }

        public bool TestCredentials(string user, string password)
        {
            // Credentials are not checked against the mail server here; any call throws.
            throw new InvalidOperationException("You cannot call TestCredentials on the email connector.");
        }
       
        public IFlowConnectorTask ParseTask(XElement element)
        {
            return new EmailConnectorTask(element, EMailConnectorParameters);
        }

        public IEnumerable<ConnectorConfigurationKey> ConfigurationKeys
        {
            get { return ConnectorConfiguration.GetConfigurationKeys<EMailConnectorConfiguration>(); }
        }

        public string InstanceName { get; private set; }


        public Dictionary<string, string> ConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            // Removes the key that CONFIG_PASSWORD_TAG names and returns the same, modified
            // dictionary rather than a copy; Remove ignores a missing key.
            configuration.Remove("password");
            return configuration;
        }

        public Dictionary<string, string> AuthConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            // Same in-place removal as above, for the client_secret key.
            if (configuration.ContainsKey("client_secret"))
                configuration.Remove("client_secret");
            return configuration;
        }


        public Dictionary<string, string> GetClientCredentials()
        {
            // This connector has no client credentials, so an empty dictionary is returned.
            return new Dictionary<string, string>();
        }
    }
}
