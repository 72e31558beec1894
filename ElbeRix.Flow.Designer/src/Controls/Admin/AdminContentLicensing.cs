/*
 * Turns a shared license record into the row lists shown in the admin licensing view.
 * SharedLicenseInfo holds two serialized strings, the licensed rights and the current usage state.
 * BcSerializer reads both back as FlowServerUsageRights. The list builders then pair or flatten
 * those objects into rows, writing flags as "Yes" or "No" and counts as strings. Application rows
 * are built by AdminContentLicensingService, and connector rows come straight from the licensed
 * rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElbeRix.Framework.Json.BackwordCompatibility;
using ElbeRix.Flow.Communication.DC.Environment;
using ElbeRix.Flow.Home.Communication.DC.License.Content;

using ElbeRix.Flow.Designer.Services;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    internal class AdminContentLicensing
    {
        /// <summary>
        /// Returns null when licenseInfo is null or its serialized rights string is null or empty,
        /// so callers must check the result before reading members; any other string is
        /// deserialized as is.
        /// </summary>
        public static FlowServerUsageRights GetServerUsageRights(SharedLicenseInfo licenseInfo)
        {
            if (!String.IsNullOrEmpty(licenseInfo?.FlowServerUsageRightsSerialized))
            {
                return BcSerializer.Deserialize<FlowServerUsageRights>(licenseInfo.FlowServerUsageRightsSerialized);
            }
            return null;
        }
        /// <summary>
        /// Reads the usage state rather than the licensed rights, but into the same
        /// FlowServerUsageRights type, so its counts are what is currently in use; it returns null
        /// in the same cases as GetServerUsageRights.
        /// </summary>
        public static FlowServerUsageRights GetCurrentUsageRights(SharedLicenseInfo licenseInfo)
        {
            if (!String.IsNullOrEmpty(licenseInfo?.FlowServerUsageStateSerialized))
            {
                return BcSerializer.Deserialize<FlowServerUsageRights>(licenseInfo.FlowServerUsageStateSerialized);
            }
            return null;
        }
        /// <summary>
        /// Builds eight rows in a fixed order, one per client or feature flag; usageRights is
        /// dereferenced directly, so it must not be null. For example, AllowOffline set to false
        /// gives Name "Offline mode", Allowed "No".
        /// </summary>
        public static List<ClientsLicenseInfo> CreateClientLicenseInfoList(FlowServerUsageRights usageRights)
        {
            var licenseInfos = new List<ClientsLicenseInfo>();

            var allowAndroidClient = usageRights.AllowAndroidClient ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Android client", Allowed = allowAndroidClient});

            var allowBranding = usageRights.AllowBranding ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Branding", Allowed = allowBranding});

            var allowIOsClient = usageRights.AllowIosClient ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Apple iOS client", Allowed = allowIOsClient});

            var allowOffline = usageRights.AllowOffline ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Offline mode", Allowed = allowOffline});

            var allowPortal = usageRights.AllowPortal ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Elberix Portal", Allowed = allowPortal});

            var allowWebClient = usageRights.AllowWebClient ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Web client", Allowed = allowWebClient});

            var allowWindowsCeClient = usageRights.AllowWindowsCeClient ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Windows CE client", Allowed = allowWindowsCeClient});

            var allowUwpClient = usageRights.AllowUniversalWindowsClient ? "Yes" : "No";
            licenseInfos.Add(new ClientsLicenseInfo() { Name = "Windows universal client", Allowed = allowUwpClient});

            return licenseInfos;
        }
        /// <summary>
        /// Pairs the two objects field by field into seven rows, with Used from currentUsage and
        /// Licensed from licenseUsage, so swapped arguments swap the columns. For example, 3 full
        /// users in use out of 10 licensed gives Type "Full users", Used "3", Licensed "10".
        /// Neither argument may be null.
        /// </summary>
        public static List<UserTypesLicenseInfo> CreateUserTypesLicenseInfoList(FlowServerUsageRights licenseUsage, FlowServerUsageRights currentUsage)
        {
            return new List<UserTypesLicenseInfo>
            {
                new UserTypesLicenseInfo() { Type = "Administrator users", Used = currentUsage.NumberOfAdministratorUsers.ToString(), Licensed = licenseUsage.NumberOfAdministratorUsers.ToString()},
                new UserTypesLicenseInfo() { Type = "Designer users", Used = currentUsage.NumberOfDesignerUsers.ToString(), Licensed = licenseUsage.NumberOfDesignerUsers.ToString()},
                new UserTypesLicenseInfo() { Type = "Full users", Used = currentUsage.NumberOfFullUsers.ToString(), Licensed = licenseUsage.NumberOfFullUsers.ToString()},
                new UserTypesLicenseInfo() { Type = "Limited users workflow grants", Used = currentUsage.NumberOfLimitedUserWorkflowGrants.ToString(), Licensed = licenseUsage.NumberOfLimitedUserWorkflowGrants.ToString()},
                new UserTypesLicenseInfo() { Type = "Machine users", Used = currentUsage.NumberOfMachineUsers.ToString(), Licensed = licenseUsage.NumberOfMachineUsers.ToString()},
                new UserTypesLicenseInfo() { Type = "Portal users", Used = currentUsage.NumberOfPortalUsers.ToString(), Licensed = licenseUsage.NumberOfPortalUsers.ToString()},
                new UserTypesLicenseInfo() { Type = "Transaction users", Used = currentUsage.NumberOfTransactionUsers.ToString(), Licensed = licenseUsage.NumberOfTransactionUsers.ToString()},
            };
        }
        /// <summary>
        /// Deserializes the licensed rights again from licenseInfo and uses the result without a
        /// null check, so licenseInfo must carry a non-empty serialized rights string. Each
        /// connector gives one row in source order. The name falls back to Species when DisplayName
        /// is null or empty, so DisplayName "" with Species "X" shows as "X".
        /// </summary>
        public static List<ConnectorLicenseInfo> CreateConnectorLicenseInfoList(SharedLicenseInfo licenseInfo)
        {
           return GetServerUsageRights(licenseInfo)
                .LicenseConnectorInfos
                .Select(licConnector=>
                {
                    return new ConnectorLicenseInfo()
                    {
                        Name = String.IsNullOrEmpty(licConnector.DisplayName) ? licConnector.Species : licConnector.DisplayName,
                        Allowed = licConnector.IsLicensed ? "Yes" : "No",
                    };
                })
                .ToList();
        }
        public static List<ApplicationLicenseInfo> CreateApplicationLicenseInfoList(FlowServerUsageRights licenseUsage, 
                                                                                    FlowServerUsageRights currentUsage)
        {
           // A new service instance is created on every call; this method only forwards the two
           // objects to it.
           AdminContentLicensingService service = new AdminContentLicensingService();
           return service.CreateApplicationLicenseInfoList(licenseUsage, currentUsage);
        }
    }
}
