using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;

namespace ElbeRix.Flow.Client.Admin.Providers
{
    /// <summary>
    /// The connectors of one application package, as its configuration in the session names them:
    /// each under the name the package's workflows use, standing for an environment connector.
    /// </summary>
    public class ApplicationPackageSessionConnectorProvider : IConnectorProvider
    {
        private readonly ApplicationPackageConfigurationSession session;
        private readonly Guid applicationPackageIdentifier;

        public ApplicationPackageSessionConnectorProvider(ApplicationPackageConfigurationSession session, Guid applicationPackageIdentifier)
        {
            this.session = session;
            this.applicationPackageIdentifier = applicationPackageIdentifier;
        }

        public IEnumerable<SharedApplicationPackageDesignerConnector> ApplicationPackageConnectorConfigurations =>
            (this.session.GetApplicationPackageConfiguration(this.applicationPackageIdentifier)?.ConnectorConfigurations
             ?? Enumerable.Empty<Communication.DC.ApplicationPackageConfiguration.SharedApplicationPackageConnector>())
            .Select(c => new SharedApplicationPackageDesignerConnector { Name = c.MappedConnectorName, NewConnectorName = c.NewConnectorName })
            .ToList();

        /// <summary>
        /// The environment connector the package's connector of that name stands for; a name the
        /// package does not configure is looked up among the environment's connectors as it is.
        /// </summary>
        public IFlowConnector GetConnectorByInstanceNameOrNull(string connectorInstanceName)
        {
            var mapped = ApplicationPackageConnectorConfigurations.FirstOrDefault(c => c.NewConnectorName == connectorInstanceName);
            return this.session.EnvironmentConnectorProvider?.Invoke()?.GetConnectorByInstanceNameOrNull(mapped?.Name ?? connectorInstanceName);
        }

        public IFlowConnector GetConnectorByInstanceName(string connectorInstanceName)
        {
            return GetConnectorByInstanceNameOrNull(connectorInstanceName) ?? throw new KeyNotFoundException(connectorInstanceName);
        }

        /// <summary>
        /// Reads the packages' configurations again; the connectors are read from them on each use.
        /// </summary>
        public void ReloadConnectors(bool silent, bool checkLicense)
        {
            this.session.ReloadApplicationPackageConfigurations(silent);
        }

        /// <summary>
        /// The package's properties come with its configuration, so this reads that again.
        /// </summary>
        public void ReloadCustomProperties(bool silent)
        {
            this.session.ReloadApplicationPackageConfigurations(silent);
        }
    }
}
