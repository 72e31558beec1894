/*
 * Wraps calls on the admin session's sub-sessions (basic admin, environment configuration,
 * application package configuration, workflow admin and branding) in tasks so callers can await
 * them. Most methods run the blocking call through Task.Run and turn a null result into an empty
 * collection or false; others pass a nullable bool or object through unchanged. All state lives in
 * the session reached through AdminSession. SaveUserProfileAsync chains several saves in a fixed
 * order. Saving or removing a language also pushes the refreshed language list to the flow server
 * contact.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Environment;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Communication.DC;
using SharedLogo = ElbeRix.Flow.Communication.DC.Administration.Branding.SharedLogo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    /// <summary>
    /// Holds no fields of its own, so every member's behaviour depends entirely on the session
    /// supplied through the base class.
    /// </summary>
    public class BasicAdminPresenter : CoreOperationBasePresenter
    {
        public BasicAdminPresenter() : base(null) { }
        public BasicAdminPresenter(AdminSession session) : base(session) { }

        /// <summary>
        /// The nullable result is passed through as is, so callers can tell a null answer from an
        /// explicit false; the save methods below that return bool collapse null to false instead.
        /// </summary>
        public Task<bool?> SetRolesAsync(SharedUserProfile profile, IEnumerable<SharedRole> roles)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SetRoles(profile, roles));
        }

        public Task<IEnumerable<SharedUserProfile>> GetUserProfilesAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetUserProfiles() ?? Enumerable.Empty<SharedUserProfile>());
        }

        public Task<IEnumerable<SharedUserProfileWithRoles>> GetUserProfilesWithRolesAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetUserProfilesWithRoles() ?? Enumerable.Empty<SharedUserProfileWithRoles>());
        }

        /// <summary>
        /// Runs five saves one after another on a single worker thread: profile, roles, custom
        /// properties, connector user settings, then package user details. The first step that
        /// returns null or false ends the chain with false, and later steps are skipped. Steps that
        /// already succeeded are not reverted here. For example, if roles save but properties
        /// return null, the result is false and the profile and roles stay saved.
        /// </summary>
        public Task<bool> SaveUserProfileAsync(SharedUserProfile profile, IEnumerable<SharedRole> roles, List<SharedCustomUserProperty> properties, List<SharedConnectorUserSettings> connectorUserSettings, SharedApplicationPackageUserDetails packageUserDetails)
        {
            return Task.Run(() =>
            {
                var userProfileSaved = AdminSession.BasicAdminSession.SaveUserProfile(profile);
                if (userProfileSaved == null || !userProfileSaved.Value)
                    return false;

                var rolesSaved = AdminSession.BasicAdminSession.SetRoles(profile, roles);
                if (rolesSaved == null || !rolesSaved.Value)
                    return false;

                // Each property is stamped with the profile's login before saving, so callers need
                // not set it; this changes the caller's list objects in place.
                properties.ForEach(p => { p.Login = profile.Login; });
                var propertiesSaved = AdminSession.BasicAdminSession.SaveCustomUserProperties(properties);
                if (propertiesSaved == null || !propertiesSaved.Value)
                    return false;

                // Same login stamping as for properties, applied to the connector settings passed
                // in.
                connectorUserSettings.ForEach(cus => { cus.Login = profile.Login; });
                var connUserSaved = AdminSession.BasicAdminSession.SaveConnectorUserSettings(connectorUserSettings);
                if (connUserSaved == null || !connUserSaved.Value)
                    return false;

                // Package user details go through the application package configuration session
                // rather than the basic admin session, and they are saved last.
                var appPackageDetailsSaved = AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageUserDetails(packageUserDetails);
                if (appPackageDetailsSaved == null || !appPackageDetailsSaved.Value)
                    return false;

                return true;
            });
        }

        public Task<bool> SaveExternalProvidersAsync(SharedExternalProvider sharedExternalProvider, IEnumerable<SharedScope> roles)
        {
            // A null answer from the session is reported as false.
            return Task.Run(() => AdminSession.BasicAdminSession.SaveExternalProvider(sharedExternalProvider) ?? false);
        }
        public Task<bool> SaveOpenIdConfiguartionAsync(SharedUltimateOpenIdConfiguration configuration)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveOpenIdConfiguration(configuration) ?? false);
        }
        public Task<bool> DeleteOpenIdConfigurationAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteOpenIdConfiguration() ?? false);
        }


        public Task<IEnumerable<SharedExternalProvider>> GetExternalProvidersAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetExternalProviders() ?? Enumerable.Empty<SharedExternalProvider>());
        }

        public Task<IEnumerable<SharedRoleTree>> GetRoleTreesAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetRoleTrees() ?? Enumerable.Empty<SharedRoleTree>());
        }

        public virtual Task<IEnumerable<SharedRoleTree>> GetEnvironmentRoleTrees()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetEnvironmentRoleTrees() ?? Enumerable.Empty<SharedRoleTree>());
        }

        /// <summary>
        /// The session call already returns a task, so it is awaited directly instead of being
        /// wrapped in Task.Run; a null result becomes an empty sequence.
        /// </summary>
        public async Task<IEnumerable<SharedActiveDirectoryGroups>> GetActiveDirectoryGroupsAsync(SharedSyncSource sharedSyncSource)
        {
            var result = await AdminSession.BasicAdminSession.GetActiveDirectoryGroups(sharedSyncSource);
            return result ?? Enumerable.Empty<SharedActiveDirectoryGroups>();
        }

        public Task<SharedAdminContentDisplaySettings> GetAdminContentDisplaySettings()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetAdminContentDisplaySettings() ?? null);
        }

        public Task<bool?> SaveRoleTreeAsync(SharedRoleTree tree)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveRoleTree(tree));
        }

        public Task<List<SharedConnectorConfiguration>> GetConnectorConfigurationsAsync()
        {
            // An empty List stands in for null here because the declared return type is a List,
            // not an IEnumerable.
            return Task.Run(() => AdminSession.BasicAdminSession.GetConnectorConfigurations() ?? new List<SharedConnectorConfiguration>());
        }

        public Task<SharedConnectorValidationResults> SaveConnectorConfigurationAsync(SharedConnectorConfiguration sharedConnectorConfiguration)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveConnectorConfiguration(sharedConnectorConfiguration));
        }

        public Task<bool?> DeleteConnectorConfigurationAsync(SharedConnectorConfiguration sharedConnectorConfiguration)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteConnectorConfiguration(sharedConnectorConfiguration));
        }

        public Task UnregisterConnectorService(SharedConnectorConfiguration sharedConnectorConfiguration)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.UnregisterConnectorService(sharedConnectorConfiguration));
        }

        public Task<bool?> DeleteExternalProviderAsync(SharedExternalProvider sharedExternalProvider)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteExternalProvider(sharedExternalProvider));
        }

        public Task<bool?> DeleteUserProfileAsync(SharedUserProfile sharedUserProfile)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteUserProfile(sharedUserProfile));
        }


        public Task<bool?> DeleteRoleTreeAsync(SharedRoleTree sharedRoleTree)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteRoleTree(sharedRoleTree));
        }

        public Task<IEnumerable<SharedRole>> GetUserRolesAsync(string login)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetUserRoles(login) ?? Enumerable.Empty<SharedRole>());
        }

        public Task<List<SharedCustomProperty>> GetCustomPropertiesAsync()
        {
            // Unlike GetCustomUserPropertiesAsync, a null result from the session reaches the
            // caller unchanged.
            return Task.Run(() => AdminSession.BasicAdminSession.GetCustomProperties());
        }

        public Task<bool?> SaveCustomPropertyAsync(SharedCustomProperty property)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveCustomProperty(property));
        }

        public Task<List<SharedCustomUserProperty>> GetCustomUserPropertiesAsync(string login)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetCustomUserProperties(login) ?? new List<SharedCustomUserProperty>());
        }

        public Task<bool?> DeleteCustomPropertyAsync(SharedCustomProperty sharedCustomProperty)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteCustomProperty(sharedCustomProperty));
        }

        public Task<bool?> DeleteCustomUserProperty(SharedCustomUserProperty sharedCustomUserProperty)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteCustomUserProperty(sharedCustomUserProperty));
        }

        public Task<List<SharedConnectorSpecies>> GetConnectorSpecies()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetConnectorSpecies(false) ?? new List<SharedConnectorSpecies>());
        }

        public Task<SharedConnectorService> GetConnectorServiceAsync(Guid connectorService)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetConnectorService(connectorService));
        }

        public Task<bool?> PingConnectorService(Guid connectorService)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.PingConnectorService(connectorService));
        }

        /// <summary>
        /// The configuration maps Guid keys to string values and is handed to the session as given;
        /// the result object is returned without a null check.
        /// </summary>
        public Task<SharedConnectorTestCredentialsResult> TestCredentials(Guid connectorId, Dictionary<Guid, string> configuration)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.TestCredentials(connectorId, configuration));
        }

        public Task<List<SharedLanguage>> GetLanguagesAsync()
        {
            // Runs the private GetLanguages helper on a worker thread; the same helper refreshes
            // the server contact after a language is saved or removed.
            return Task.Run(new Func<List<SharedLanguage>>(GetLanguages));
        }

        public Task<List<SharedDevice>> GetDevicesAsync()
        {
            // The session's sequence is materialized with ToList so the caller gets a List; null
            // becomes a new empty list.
            return Task.Run(() => AdminSession.BasicAdminSession.GetDevices()?.ToList() ?? new List<SharedDevice>());
        }
        
        /// <summary>
        /// This overload, keyed by user id, returns device sitting records instead of devices.
        /// </summary>
        public Task<List<SharedDeviceSitting>> GetDevicesAsync(string userId)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetDevices(userId)?.ToList() ?? new List<SharedDeviceSitting>());
        }

        public Task<bool> IsLockedOut(string userId)
        {
            // Only the IsLockedOut flag of the lock-out info is returned; the rest of that object
            // is discarded.
            return Task.Run(() => AdminSession.BasicAdminSession.GetLockedOutInfo(userId).IsLockedOut);
        }

        public Task UnlockUser(string userId)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.UnlockUser(userId));
        }

        public Task<List<string>> GetUserGroupsAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetUserGroups() ?? new List<string>());
        }

        public Task<bool?> SaveLanguageAsync(SharedLanguage language)
        {
            return Task.Run(() =>
            {
                var result = AdminSession.EnvironmentConfigurationSession.SaveLanguage(language);
                // Comparing a bool? with true passes only on true, so false and null both skip the
                // refresh. On success the full language list is fetched again and handed to
                // FlowServerContact.SetLanguages, which needs a second session call on the same
                // worker thread.
                if (result == true)
                    AdminSession.FlowSession.FlowServerContact.SetLanguages(GetLanguages());

                return result;
            });
        }

        public Task<bool?> RemoveLanguageAsync(string code)
        {
            return Task.Run(() =>
            {
                var removeLanguage = AdminSession.EnvironmentConfigurationSession.RemoveLanguage(code);
                // Same rule as in SaveLanguageAsync: only a true result pushes the refreshed list
                // to the server contact.
                if (removeLanguage == true)
                    AdminSession.FlowSession.FlowServerContact.SetLanguages(GetLanguages());

                return removeLanguage;
            });
        }

        public Task<List<SharedConnectorUserSettings>> GetConnectorUserSettingsAsync(string login)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetConnectorUserSettings(login) ?? new List<SharedConnectorUserSettings>());
        }

        public Task<Dictionary<string, SharedProfileConnectorsUserSettings>> GetProfileConnectorsUserSettingsAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetProfileConnectorsUserSettings() ?? new Dictionary<string, SharedProfileConnectorsUserSettings>());
        }

        /// <summary>
        /// Runs synchronously on the calling thread and turns a null list into an empty one; the
        /// async members call it only inside Task.Run.
        /// </summary>
        private List<SharedLanguage> GetLanguages()
        {
            return AdminSession.EnvironmentConfigurationSession.GetLanguages() ?? new List<SharedLanguage>();
        }

        public Task<List<SharedEventConfiguration>> GetEventConfigurations()
        {
            // Event configurations come from the workflow admin session's designer server info,
            // not from the basic admin session.
            return Task.Run(() => AdminSession.WorkflowAdminSession.GetDesignerServerInfo(false).EventConfigurations);
        }

        public Task<bool?> SetEventConfiguration(SharedEventConfiguration config)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SetEventConfiguration(config));
        }

        public Task<List<SharedAdSyncConfig>> GetAdSyncConfigs(SharedSyncSource sharedSyncSource)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetAdSyncConfigs(sharedSyncSource));
        }

        public Task<bool?> SaveAdSyncConfigs(SharedSyncSource sharedSyncSoure, IEnumerable<SharedAdSyncConfig> configs)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveAdSyncConfigs(sharedSyncSoure, configs));
        }
        public Task<bool?> SyncAd(SharedSyncSource sharedSyncSource)
        {
            // Returns the session's own task directly, with no Task.Run wrapper, so the session
            // controls where the work runs.
            return AdminSession.BasicAdminSession.SyncAd(sharedSyncSource);
        }

        public Task ReloadConnectorsAsync()
        {
            // Both flags are passed as false; the result of the reload is not surfaced beyond task
            // completion.
            return Task.Run(() => AdminSession.WorkflowAdminSession.ConnectorProvider.ReloadConnectors(false, false));
        }

        public Task ReloadCustomProperties()
        {
            return Task.Run(() => AdminSession.WorkflowAdminSession.ConnectorProvider.ReloadCustomProperties(false));
        }

        public Task<bool> SaveAdLdapConfigAsync(DesignerAdConfiguration config)
        {
            // The designer-side model is converted to the shared LDAP configuration before
            // sending; a null answer is reported as false.
            return Task.Run(() => AdminSession.BasicAdminSession.SaveAdLdapConfig(config.ToSharedAdLdapConfig()) ?? false);
        }

        public Task<bool> SaveAdAzureConfigAsync(DesignerAzureAdConfiguration config)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveAdAzureConfig(config.ToSharedAdAzureConfig()) ?? false);
        }


        public Task<DesignerAdConfiguration> GetAdLdapConfig()
        {
            return Task.Run(() =>
            {
                var adLdapConfig = AdminSession.BasicAdminSession.GetAdLdapConfig();
                // A null configuration makes the task fault with a COMException, which awaiting
                // callers see rethrown. The Azure counterpart below has no such check and passes
                // the session's result straight to the converter.
                if (adLdapConfig == null)
                    throw new System.Runtime.InteropServices.COMException();

                return DesignerAdConfiguration.FromSharedAdLdapConfig(adLdapConfig);
            });
        }


        public Task<DesignerAzureAdConfiguration> GetAdAzureConfig()
        {
            return Task.Run(() => DesignerAzureAdConfiguration.FromSharedAdAzureConfig(AdminSession.BasicAdminSession.GetAdAzureConfig()));
        }

        public Task<bool?> SaveDevice(SharedDevice sharedDevice)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SaveDevice(sharedDevice));
        }

        /// <summary>
        /// A null answer counts as false, so an unknown state reads as device management being
        /// disabled.
        /// </summary>
        public Task<bool> ShowDeviceManagementAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.IsDeviceManagementEnabled() ?? false);
        }

        /// <summary>
        /// Returns the licence info from the environment configuration session unchanged, with no
        /// null substitution.
        /// </summary>
        public Task<SharedLicenseInfo> ShowBranding()
        {
            return Task.Run(() => AdminSession.EnvironmentConfigurationSession.GetLicenceInfo());
        }

        public Task<bool?> SaveLogo(SharedLogo sharedLogo)
        {
            return Task.Run(() => AdminSession.BrandingSession.SaveLogo(sharedLogo));
        }

        public Task<SharedLogo> GetLogo()
        {
            return Task.Run(() => AdminSession.BrandingSession.GetLogo());
        }

        /// <summary>
        /// The callback receives the logo stream from the branding session; the bool comes back
        /// from GetLogoContent unchanged.
        /// </summary>
        public Task<bool> GetLogoContent(Action<Stream> logoContentAction)
        {
            return Task.Run(() => AdminSession.BrandingSession.GetLogoContent(logoContentAction));
        }

        public Task<bool?> DeleteLogo(Guid identifier)
        {
            return Task.Run(() => AdminSession.BrandingSession.DeleteLogo(identifier));
        }

        public Task<SharedUltimateOpenIdConfiguration> GetOpenIdConfigurationAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetOpenIdConfiguration());
        }

        public Task<IEnumerable<SharedUserProfile>> GetUsersByRoleAsync(string role)
        {
            // Unlike GetUserProfilesAsync, no empty-sequence substitution is applied, so a null
            // result reaches the caller.
            return Task.Run(() => AdminSession.BasicAdminSession.GetUsersByRole(role));
        }

        /// <summary>
        /// This presenter does not open object versions.
        /// </summary>
        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadTask)
        {
            throw new ElbeRix.Framework.ProgrammerSanityException("BasicAdminPresenter does not open object versions.");
        }
    }
}
