using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Home.Communication.DC.License.Content
{
    /// <summary>
    /// What a Flow server's licence allows, or (read from the usage state) what it uses now: the
    /// clients and features, the number of users of each type, the apps and the connectors.
    /// </summary>
    [Serializable]
    public class FlowServerUsageRights
    {
        public bool AllowAndroidClient { get; set; }
        public bool AllowBranding { get; set; }
        public bool AllowIosClient { get; set; }
        public bool AllowOffline { get; set; }
        public bool AllowPortal { get; set; }
        public bool AllowWebClient { get; set; }
        public bool AllowWindowsCeClient { get; set; }
        public bool AllowUniversalWindowsClient { get; set; }

        public int NumberOfAdministratorUsers { get; set; }
        public int NumberOfDesignerUsers { get; set; }
        public int NumberOfFullUsers { get; set; }
        public int NumberOfLimitedUserWorkflowGrants { get; set; }
        public int NumberOfMachineUsers { get; set; }
        public int NumberOfPortalUsers { get; set; }
        public int NumberOfTransactionUsers { get; set; }

        public List<LicenseAppInfo> LicenseAppsInfos { get; set; } = new List<LicenseAppInfo>();

        public List<LicenseConnectorInfo> LicenseConnectorInfos { get; set; } = new List<LicenseConnectorInfo>();
    }
}
