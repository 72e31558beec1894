/*
 * Serves environment settings from in-memory collections on the repository, locking each
 * collection while it is read or changed. Reads return copies, so callers can enumerate them while
 * other sessions write. A save removes any entry with the same key (name, Id, event name) and adds
 * the new one under a single lock, so the replaced item moves to the end of its list. Most saves
 * return false for a null or nameless item, and every delete returns null when nothing matched.
 * Credential tests and directory synchronisation answer without contacting any outside system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// Role trees, custom properties, connectors, sign-in providers, directory synchronisation and
    /// system events of the environment.
    /// </summary>
    public partial class BasicAdminSession
    {
        /// <summary>
        /// The environment's own role trees.
        /// </summary>
        public IEnumerable<SharedRoleTree> GetEnvironmentRoleTrees()
        {
            lock (this.repository.ServerInfo.RoleTrees)
            {
                // A copy taken under the lock, so enumerating it cannot clash with a concurrent
                // save.
                return this.repository.ServerInfo.RoleTrees.ToList();
            }
        }

        /// <summary>
        /// Adds the tree, or replaces the one with the same name.
        /// </summary>
        public bool? SaveRoleTree(SharedRoleTree tree)
        {
            // The null-conditional turns a null tree into a null name, so both cases are rejected
            // here.
            if (string.IsNullOrEmpty(tree?.Name))
            {
                return false;
            }

            lock (this.repository.ServerInfo.RoleTrees)
            {
                // Removal and insert share one lock, so no reader sees the name missing; names
                // compare ordinally and with case, so "Sales" and "sales" are two trees.
                this.repository.ServerInfo.RoleTrees.RemoveAll(t => t.Name == tree.Name);
                this.repository.ServerInfo.RoleTrees.Add(tree);
            }

            return true;
        }

        public bool? DeleteRoleTree(SharedRoleTree tree)
        {
            lock (this.repository.ServerInfo.RoleTrees)
            {
                // Null instead of false tells the caller that no tree had this name.
                return this.repository.ServerInfo.RoleTrees.RemoveAll(t => t.Name == tree.Name) > 0 ? true : (bool?)null;
            }
        }

        public List<SharedCustomProperty> GetCustomProperties()
        {
            lock (this.repository.CustomProperties)
            {
                return this.repository.CustomProperties.ToList();
            }
        }

        public bool? SaveCustomProperty(SharedCustomProperty property)
        {
            if (string.IsNullOrEmpty(property?.Name))
            {
                return false;
            }

            lock (this.repository.CustomProperties)
            {
                // Same replace-by-name pattern as role trees: saving "Phone" twice leaves one
                // definition.
                this.repository.CustomProperties.RemoveAll(p => p.Name == property.Name);
                this.repository.CustomProperties.Add(property);
            }

            return true;
        }

        /// <summary>
        /// Removes the property and every user's value of it.
        /// </summary>
        public bool? DeleteCustomProperty(SharedCustomProperty property)
        {
            lock (this.repository.CustomProperties)
            {
                if (this.repository.CustomProperties.RemoveAll(p => p.Name == property.Name) == 0)
                {
                    // Returns before the user values are touched, so an unknown name removes
                    // nothing.
                    return null;
                }
            }

            lock (this.repository.CustomUserProperties)
            {
                // Taken after the first lock is released; every user's value with this name goes,
                // whatever its login.
                this.repository.CustomUserProperties.RemoveAll(p => p.Name == property.Name);
            }

            return true;
        }

        /// <summary>
        /// Saves the configuration when it has a name no other configuration uses and a species;
        /// a new configuration gets an identifier.
        /// </summary>
        public SharedConnectorValidationResults SaveConnectorConfiguration(SharedConnectorConfiguration configuration)
        {
            // Gathers every error instead of stopping at the first: a configuration with neither
            // name nor species gets two messages.
            var results = new SharedConnectorValidationResults();
            if (string.IsNullOrWhiteSpace(configuration.Name))
            {
                results.Errors.Add("The connector has no name.");
            }

            if (string.IsNullOrWhiteSpace(configuration.Species))
            {
                results.Errors.Add("The connector has no species.");
            }

            lock (this.repository.ConnectorConfigurations)
            {
                // The name check ignores case and skips the configuration's own Id, so "Mail"
                // clashes with a stored "mail" of another Id, but a configuration can change the
                // case of its own name.
                if (this.repository.ConnectorConfigurations.Any(c => c.Id != configuration.Id && string.Equals(c.Name, configuration.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    results.Errors.Add("Another connector is named " + configuration.Name + ".");
                }

                // The check and the store sit in one lock, so two sessions cannot both save the
                // same new name.
                if (results.IsValid)
                {
                    // An Id is assigned only when the configuration is stored; a rejected new
                    // configuration keeps a null Id.
                    configuration.Id = configuration.Id ?? Guid.NewGuid();
                    // Replaces the stored entry with the same Id, so an update keeps one entry.
                    this.repository.ConnectorConfigurations.RemoveAll(c => c.Id == configuration.Id);
                    this.repository.ConnectorConfigurations.Add(configuration);
                }
            }

            return results;
        }

        public bool? DeleteConnectorConfiguration(SharedConnectorConfiguration configuration)
        {
            lock (this.repository.ConnectorConfigurations)
            {
                return this.repository.ConnectorConfigurations.RemoveAll(c => c.Id == configuration.Id) > 0 ? true : (bool?)null;
            }
        }

        public List<SharedConnectorSpecies> GetConnectorSpecies(bool silent)
        {
            lock (this.repository.ConnectorSpecies)
            {
                return this.repository.ConnectorSpecies.ToList();
            }
        }

        public SharedConnectorService GetConnectorService(Guid identifier)
        {
            lock (this.repository.ConnectorServices)
            {
                // Null when no service has this identifier.
                return this.repository.ConnectorServices.FirstOrDefault(s => s.Id == identifier);
            }
        }

        /// <summary>
        /// True when the service is registered; null when it is not.
        /// </summary>
        public bool? PingConnectorService(Guid identifier)
        {
            return this.GetConnectorService(identifier) != null ? true : (bool?)null;
        }

        /// <summary>
        /// Removes the configuration's connector service and detaches the configuration from it.
        /// </summary>
        public void UnregisterConnectorService(SharedConnectorConfiguration configuration)
        {
            if (configuration.ConnectorService == null)
            {
                // A configuration without a service has nothing to unregister.
                return;
            }

            lock (this.repository.ConnectorServices)
            {
                // The service entry is removed before the configurations that refer to it are
                // detached.
                this.repository.ConnectorServices.RemoveAll(s => s.Id == configuration.ConnectorService);
            }

            lock (this.repository.ConnectorConfigurations)
            {
                // Every stored configuration that points at this service is detached, not just the
                // one passed in.
                foreach (var attached in this.repository.ConnectorConfigurations.Where(c => c.ConnectorService == configuration.ConnectorService))
                {
                    attached.ConnectorService = null;
                    attached.ConnectorServiceName = null;
                }
            }

            // The passed-in object may not be the stored instance, so it is cleared as well.
            configuration.ConnectorService = null;
            configuration.ConnectorServiceName = null;
        }

        /// <summary>
        /// Credentials are tested by the connector's connector service; this server reaches none,
        /// so the answer says why the test could not run.
        /// </summary>
        public SharedConnectorTestCredentialsResult TestCredentials(Guid connectorId, Dictionary<Guid, string> configuration)
        {
            SharedConnectorConfiguration connector;
            lock (this.repository.ConnectorConfigurations)
            {
                // Looked up under the lock; the result is used after the lock is released.
                connector = this.repository.ConnectorConfigurations.FirstOrDefault(c => c.Id == connectorId);
            }

            if (connector == null)
            {
                // An unknown connector id fails without looking for a service.
                return new SharedConnectorTestCredentialsResult { Success = false, ResultType = SharedConnectorTestResultType.Failed, Message = "The connector is unknown." };
            }

            // ConnectorService is a nullable Guid; without one there is no service to look up.
            var service = connector.ConnectorService == null ? null : this.GetConnectorService(connector.ConnectorService.Value);
            // Success is false on every path. Unsupported means there is no service or it cannot
            // test; Failed means a capable service exists, but it is not contacted.
            return new SharedConnectorTestCredentialsResult
            {
                Success = false,
                ResultType = service == null || !service.CanTestCredentials ? SharedConnectorTestResultType.Unsupported : SharedConnectorTestResultType.Failed,
                Message = service == null || !service.CanTestCredentials
                    ? "The connector's service cannot test credentials."
                    : "The connector service " + service.DisplayName + " is not reachable.",
            };
        }

        public IEnumerable<SharedExternalProvider> GetExternalProviders()
        {
            lock (this.repository.ExternalProviders)
            {
                return this.repository.ExternalProviders.ToList();
            }
        }

        public bool? SaveExternalProvider(SharedExternalProvider provider)
        {
            if (provider == null)
            {
                return false;
            }

            // Guid.Empty marks a new provider, which gets a fresh identifier before the
            // replace-by-identifier step.
            if (provider.Identifier == Guid.Empty)
            {
                provider.Identifier = Guid.NewGuid();
            }

            lock (this.repository.ExternalProviders)
            {
                this.repository.ExternalProviders.RemoveAll(p => p.Identifier == provider.Identifier);
                this.repository.ExternalProviders.Add(provider);
            }

            return true;
        }

        public bool? DeleteExternalProvider(SharedExternalProvider provider)
        {
            lock (this.repository.ExternalProviders)
            {
                return this.repository.ExternalProviders.RemoveAll(p => p.Identifier == provider.Identifier) > 0 ? true : (bool?)null;
            }
        }

        public SharedUltimateOpenIdConfiguration GetOpenIdConfiguration()
        {
            return this.repository.OpenIdConfiguration;
        }

        public bool? SaveOpenIdConfiguration(SharedUltimateOpenIdConfiguration configuration)
        {
            // A null configuration clears the stored one, and the answer is false.
            this.repository.OpenIdConfiguration = configuration;
            return configuration != null;
        }

        public bool? DeleteOpenIdConfiguration()
        {
            // Null when there was nothing to delete; the field is cleared either way.
            var had = this.repository.OpenIdConfiguration != null;
            this.repository.OpenIdConfiguration = null;
            return had ? true : (bool?)null;
        }

        public SharedAdminContentDisplaySettings GetAdminContentDisplaySettings()
        {
            return this.repository.AdminContentDisplaySettings;
        }

        /// <summary>
        /// The groups of the user directory; none when the server reaches no such directory.
        /// </summary>
        public Task<IEnumerable<SharedActiveDirectoryGroups>> GetActiveDirectoryGroups(SharedSyncSource source)
        {
            lock (this.repository.DirectoryGroups)
            {
                List<SharedActiveDirectoryGroups> groups;
                // Keyed by sync source; a source with no entry gets an empty list. The task has
                // already completed when it is returned.
                return Task.FromResult<IEnumerable<SharedActiveDirectoryGroups>>(
                    this.repository.DirectoryGroups.TryGetValue(source, out groups) ? groups.ToList() : new List<SharedActiveDirectoryGroups>());
            }
        }

        public List<SharedAdSyncConfig> GetAdSyncConfigs(SharedSyncSource source)
        {
            lock (this.repository.AdSyncConfigs)
            {
                List<SharedAdSyncConfig> configs;
                return this.repository.AdSyncConfigs.TryGetValue(source, out configs) ? configs.ToList() : new List<SharedAdSyncConfig>();
            }
        }

        public bool? SaveAdSyncConfigs(SharedSyncSource source, IEnumerable<SharedAdSyncConfig> configs)
        {
            lock (this.repository.AdSyncConfigs)
            {
                // Replaces the whole list for the source; a null argument stores an empty list, so
                // a later read returns none.
                this.repository.AdSyncConfigs[source] = (configs ?? Enumerable.Empty<SharedAdSyncConfig>()).ToList();
            }

            return true;
        }

        /// <summary>
        /// Synchronising needs the directory itself, which this server does not reach: the
        /// answer is false.
        /// </summary>
        public Task<bool?> SyncAd(SharedSyncSource source)
        {
            // Always false; nothing is read or changed.
            return Task.FromResult<bool?>(false);
        }

        public SharedAdLdapConfig GetAdLdapConfig()
        {
            return this.repository.AdLdapConfig;
        }

        public bool? SaveAdLdapConfig(SharedAdLdapConfig config)
        {
            this.repository.AdLdapConfig = config;
            // A null config clears the stored one and returns false.
            return config != null;
        }

        public SharedAdAzureConfig GetAdAzureConfig()
        {
            return this.repository.AdAzureConfig;
        }

        public bool? SaveAdAzureConfig(SharedAdAzureConfig config)
        {
            this.repository.AdAzureConfig = config;
            // Same as the directory config: null clears it and returns false.
            return config != null;
        }

        /// <summary>
        /// Adds the event's configuration, or replaces the one for the same event.
        /// </summary>
        public bool? SetEventConfiguration(SharedEventConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            // The list is fetched once and also serves as the lock object, so the removal and the
            // add guard the same list.
            var list = this.repository.ServerInfo.EventConfigurations;
            lock (list)
            {
                // Replaces by EventName, keeping one configuration per event.
                list.RemoveAll(c => c.EventName == configuration.EventName);
                list.Add(configuration);
            }

            return true;
        }
    }
}
