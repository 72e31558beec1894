using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// One configured connector instance (a database, an SMTP server, a REST service, ...): it is
    /// initialized from its stored configuration and turns task elements into tasks.
    /// </summary>
    public interface IFlowConnector
    {
        /// <summary>
        /// Must run before anything else is asked of the connector.
        /// </summary>
        void Initialize(IReadOnlyDictionary<string, string> configuration, IFlowConnectorPrivateStorage storage, string instanceName, Guid? connectorId);

        /// <summary>
        /// True when a parsed task may be kept and run again.
        /// </summary>
        bool HasCachableTasks { get; }

        string InstanceName { get; }

        Guid? ConnectorId { get; }

        /// <summary>
        /// True when a user name and password must be given at run time.
        /// </summary>
        bool RequiresAuthentication { get; }

        bool TestCredentials(string user, string password);

        IFlowConnectorTask ParseTask(XElement element);

        /// <summary>
        /// The settings an administrator fills in for an instance, in the order they are offered.
        /// </summary>
        IEnumerable<ConnectorConfigurationKey> ConfigurationKeys { get; }

        /// <summary>
        /// The configuration as it may leave the installation (secrets removed).
        /// </summary>
        Dictionary<string, string> ConfigurationForJsonExport(Dictionary<string, string> configuration);

        Dictionary<string, string> AuthConfigurationForJsonExport(Dictionary<string, string> configuration);

        Dictionary<string, string> GetClientCredentials();
    }
}
