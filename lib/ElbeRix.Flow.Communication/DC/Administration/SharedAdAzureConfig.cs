/*
 * Azure AD settings of a directory synchronisation, added to the schedule, group and role fields
 * it inherits.
 */
using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Synchronisation from Azure AD.
    /// </summary>
    [Serializable]
    public class SharedAdAzureConfig : SharedAdSyncConfig
    {
        public SharedAdAzureConfig()
        {
        }

        /// <summary>
        /// Sets only the inherited schedule fields; the Azure fields stay null or false until
        /// assigned.
        /// </summary>
        public SharedAdAzureConfig(bool scheduleSync, int syncHour, int syncMinute, string lastSynchronization)
            : base(scheduleSync, syncHour, syncMinute, lastSynchronization)
        {
        }

        public string Tenant { get; set; }

        public string ApplicationId { get; set; }

        public string ApplicationSecret { get; set; }

        public string ClientId { get; set; }

        public bool IncludeDomain { get; set; }
    }
}
