using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Connector.UI;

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
        /// The environment connectors the package maps its connectors to.
        /// </summary>
        public IEnumerable<SharedDesignerConnector> Configurations
        {
            get
            {
                var mappedNames = ApplicationPackageConnectorConfigurations.Select(c => c.Name).ToList();
                return (this.session.EnvironmentConnectorProvider?.Invoke()?.Configurations ?? Enumerable.Empty<SharedDesignerConnector>())
                    .Where(c => mappedNames.Contains(c.Name))
                    .ToList();
            }
        }

        /// <summary>
        /// The names the package's workflows use for its connectors.
        /// </summary>
        public IEnumerable<string> InstanceNames => ApplicationPackageConnectorConfigurations.Select(c => c.NewConnectorName).ToList();

        /// <summary>
        /// The package's connectors whose environment connector the environment does not have.
        /// </summary>
        public Task<string[]> GetMissingConnectorsAsync()
        {
            var environmentNames = (this.session.EnvironmentConnectorProvider?.Invoke()?.InstanceNames ?? Enumerable.Empty<string>()).ToList();
            return Task.FromResult(ApplicationPackageConnectorConfigurations.Where(c => !environmentNames.Contains(c.Name)).Select(c => c.NewConnectorName).ToArray());
        }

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

        public string GetConnectorSpeciesByInstanceName(string connectorInstanceName)
        {
            var environment = this.session.EnvironmentConnectorProvider?.Invoke() ?? throw new KeyNotFoundException(connectorInstanceName);
            return environment.GetConnectorSpeciesByInstanceName(MappedName(connectorInstanceName));
        }

        public IFlowConnectorUI GetConnectorUIByInstanceNameOrNull(string connectorInstanceName)
        {
            return this.session.EnvironmentConnectorProvider?.Invoke()?.GetConnectorUIByInstanceNameOrNull(MappedName(connectorInstanceName));
        }

        /// <summary>
        /// The environment connector name the package's connector of that name stands for; a name the
        /// package does not configure stays as it is.
        /// </summary>
        private string MappedName(string connectorInstanceName)
        {
            return ApplicationPackageConnectorConfigurations.FirstOrDefault(c => c.NewConnectorName == connectorInstanceName)?.Name ?? connectorInstanceName;
        }

        /// <summary>
        /// The environment connector of that id: the package's connectors stand for environment ones.
        /// </summary>
        public IFlowConnector GetConnectorByIdOrNull(Guid connectorId)
        {
            return this.session.EnvironmentConnectorProvider?.Invoke()?.GetConnectorByIdOrNull(connectorId);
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
