using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Client
{

    /// <summary>
    /// Stand-in for the Flow server's repository: what the server keeps, held in memory. The
    /// sessions read it on reload and write to it on save, as they would over the wire.
    /// </summary>
    public class FlowServerRepository
    {
        public List<SharedFlowServerObject> ServerObjects { get; } = new List<SharedFlowServerObject>();

        public List<SharedFlowServerFolder> ServerFolders { get; } = new List<SharedFlowServerFolder>();

        public List<SharedFlowMenuConfiguration> MenuConfigurations { get; } = new List<SharedFlowMenuConfiguration>();

        public List<SharedApplicationPackageBasic> ApplicationPackages { get; } = new List<SharedApplicationPackageBasic>();

        public List<SharedApplicationPackageFolder> ApplicationPackageFolders { get; } = new List<SharedApplicationPackageFolder>();

        /// <summary>
        /// The content (workflow XML) of each version.
        /// </summary>
        public Dictionary<Guid, string> VersionData { get; } = new Dictionary<Guid, string>();

        public SharedDesignerServerInfo ServerInfo { get; set; } = new SharedDesignerServerInfo();

        /// <summary>
        /// Each package's settings beyond its name, by package identifier.
        /// </summary>
        public Dictionary<Guid, SharedApplicationPackageConfiguration> ApplicationPackageSettings { get; } = new Dictionary<Guid, SharedApplicationPackageConfiguration>();

        /// <summary>
        /// Application package details by user login.
        /// </summary>
        public Dictionary<string, SharedApplicationPackageUserDetails> ApplicationPackageUserDetails { get; } = new Dictionary<string, SharedApplicationPackageUserDetails>();

        public List<ElbeRix.Flow.Communication.DC.Portal.Models.TabBaseViewModel> PortalTabs { get; } = new List<ElbeRix.Flow.Communication.DC.Portal.Models.TabBaseViewModel>();

        /// <summary>
        /// The key that unlocks any package; null means master unlocking is refused.
        /// </summary>
        public string MasterKey { get; set; }

        /// <summary>
        /// The roles each user holds, by login.
        /// </summary>
        public Dictionary<string, List<ElbeRix.Flow.Communication.DC.Administration.SharedRole>> UserRoles { get; } = new Dictionary<string, List<ElbeRix.Flow.Communication.DC.Administration.SharedRole>>(StringComparer.OrdinalIgnoreCase);

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomProperty> CustomProperties { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomProperty>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomUserProperty> CustomUserProperties { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomUserProperty>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorUserSettings> ConnectorUserSettings { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorUserSettings>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorService> ConnectorServices { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorService>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorSpecies> ConnectorSpecies { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorSpecies>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedExternalProvider> ExternalProviders { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedExternalProvider>();

        public ElbeRix.Flow.Communication.DC.Administration.SharedUltimateOpenIdConfiguration OpenIdConfiguration { get; set; }

        public ElbeRix.Flow.Communication.DC.Administration.SharedAdminContentDisplaySettings AdminContentDisplaySettings { get; set; } = new ElbeRix.Flow.Communication.DC.Administration.SharedAdminContentDisplaySettings();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedDevice> Devices { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedDevice>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedDeviceSitting> DeviceSittings { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedDeviceSitting>();

        public bool DeviceManagementEnabled { get; set; }

        /// <summary>
        /// Logins locked out after failed sign-ins.
        /// </summary>
        public HashSet<string> LockedOutLogins { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The groups each user directory offers.
        /// </summary>
        public Dictionary<ElbeRix.Flow.Communication.DC.Administration.SharedSyncSource, List<ElbeRix.Flow.Communication.DC.Administration.SharedActiveDirectoryGroups>> DirectoryGroups { get; } = new Dictionary<ElbeRix.Flow.Communication.DC.Administration.SharedSyncSource, List<ElbeRix.Flow.Communication.DC.Administration.SharedActiveDirectoryGroups>>();

        public Dictionary<ElbeRix.Flow.Communication.DC.Administration.SharedSyncSource, List<ElbeRix.Flow.Communication.DC.Administration.SharedAdSyncConfig>> AdSyncConfigs { get; } = new Dictionary<ElbeRix.Flow.Communication.DC.Administration.SharedSyncSource, List<ElbeRix.Flow.Communication.DC.Administration.SharedAdSyncConfig>>();

        public ElbeRix.Flow.Communication.DC.Administration.SharedAdLdapConfig AdLdapConfig { get; set; }

        public ElbeRix.Flow.Communication.DC.Administration.SharedAdAzureConfig AdAzureConfig { get; set; }

        public ElbeRix.Flow.Communication.DC.Environment.SharedLicenseInfo LicenseInfo { get; set; } = new ElbeRix.Flow.Communication.DC.Environment.SharedLicenseInfo();

        /// <summary>
        /// What the last licence check found the environment's use to exceed; empty when within the licence.
        /// </summary>
        public List<ElbeRix.Flow.Communication.DC.Environment.SharedLicenseViolation> LicenseViolations { get; } = new List<ElbeRix.Flow.Communication.DC.Environment.SharedLicenseViolation>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedHelpRequest> HelpRequests { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedHelpRequest>();

        public List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringTask> MonitoringTasks { get; } = new List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringTask>();

        public List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringApplication> MonitoringApplications { get; } = new List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringApplication>();

        public List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringApplicationInstance> MonitoringApplicationInstances { get; } = new List<ElbeRix.Flow.Communication.DC.Monitoring.SharedMonitoringApplicationInstance>();

        public List<ElbeRix.Flow.Communication.DC.Monitoring.SharedConcurrentSession> ConcurrentSessions { get; } = new List<ElbeRix.Flow.Communication.DC.Monitoring.SharedConcurrentSession>();

        /// <summary>
        /// The environment's user accounts.
        /// </summary>
        public List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile> UserProfiles { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile>();

        public List<ElbeRix.Flow.Communication.DC.Administration.Branding.SharedTheme> Themes { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.Branding.SharedTheme>();

        public ElbeRix.Flow.Communication.DC.Administration.Branding.SharedLogo Logo { get; set; }

        /// <summary>
        /// The schedule of each scheduled object.
        /// </summary>
        public Dictionary<Guid, SharedFlowServerObjectScheduleConfiguration> ScheduleConfigurations { get; } = new Dictionary<Guid, SharedFlowServerObjectScheduleConfiguration>();

        /// <summary>
        /// The machine workflow runs asked for: the object and the machine user it runs as.
        /// </summary>
        public List<KeyValuePair<Guid, string>> MachineRuns { get; } = new List<KeyValuePair<Guid, string>>();

        /// <summary>
        /// What the customer's licence adds (extended write access, process tags).
        /// </summary>
        public ElbeRix.Flow.Client.Admin.CustomerExtendedInfo CustomerExtendedInfo { get; set; } = new ElbeRix.Flow.Client.Admin.CustomerExtendedInfo();

        /// <summary>
        /// The version the stand-in server reports.
        /// </summary>
        public ElbeRix.Framework.NcAssemblyVersion NcAssemblyVersion { get; set; } = new ElbeRix.Framework.NcAssemblyVersion { Major = 12, Minor = 12 };

        /// <summary>
        /// The environment's languages; the first is the default.
        /// </summary>
        public List<ElbeRix.Flow.Communication.DC.Administration.SharedLanguage> Languages { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedLanguage>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorConfiguration> ConnectorConfigurations { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedConnectorConfiguration>();

        /// <summary>
        /// The stand-in servers reachable by address, for subscriptions to other servers.
        /// </summary>
        public static Dictionary<string, FlowServerRepository> Servers { get; } = new Dictionary<string, FlowServerRepository>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The versions this server hands out to subscribers, and the package of each.
        /// </summary>
        public List<ElbeRix.Flow.Communication.DC.WorkflowSubscription.SharedDistributedVersion> DistributedVersions { get; } = new List<ElbeRix.Flow.Communication.DC.WorkflowSubscription.SharedDistributedVersion>();

        public Dictionary<Guid, byte[]> DistributionPackages { get; } = new Dictionary<Guid, byte[]>();

        /// <summary>
        /// The binary data (treasures) runs uploaded, by treasure identity.
        /// </summary>
        public Dictionary<Guid, byte[]> Treasures { get; } = new Dictionary<Guid, byte[]>();

        /// <summary>
        /// The compiled workflows the runtime runs, by version identifier, and their headers.
        /// </summary>
        public Dictionary<Guid, ElbeRix.Flow.Engine.Model.Workflow> RuntimeWorkflows { get; } = new Dictionary<Guid, ElbeRix.Flow.Engine.Model.Workflow>();

        public List<SharedWorkflowHeader> RuntimeWorkflowHeaders { get; } = new List<SharedWorkflowHeader>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile> PublicUsers { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile>();

        public List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile> MachineUsers { get; } = new List<ElbeRix.Flow.Communication.DC.Administration.SharedUserProfile>();

        /// <summary>
        /// The connector instances the server runs connector tasks with, by instance name.
        /// </summary>
        public Dictionary<string, Func<ConnectorTask, TrinketDictionary, ITreasurer, TrinketDictionary>> ConnectorInstances { get; } =
            new Dictionary<string, Func<ConnectorTask, TrinketDictionary, ITreasurer, TrinketDictionary>>();

        /// <summary>
        /// Replaces the item with the same key, or adds it.
        /// </summary>
        internal static void Upsert<T>(List<T> list, T item, Func<T, Guid> key)
        {
            lock (list)
            {
                var index = list.FindIndex(x => key(x) == key(item));
                if (index < 0)
                {
                    list.Add(item);
                }
                else
                {
                    list[index] = item;
                }
            }
        }
    }
}
