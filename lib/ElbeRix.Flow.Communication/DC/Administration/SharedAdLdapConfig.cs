/*
 * LDAP settings of a directory synchronisation, added to the schedule, group and role fields it
 * inherits.
 */
using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Synchronisation from an LDAP directory.
    /// </summary>
    [Serializable]
    public class SharedAdLdapConfig : SharedAdSyncConfig
    {
        public SharedAdLdapConfig()
        {
        }

        /// <summary>
        /// Sets only the inherited schedule fields; Domain, User and Password stay null until
        /// assigned.
        /// </summary>
        public SharedAdLdapConfig(bool scheduleSync, int syncHour, int syncMinute, string lastSynchronization)
            : base(scheduleSync, syncHour, syncMinute, lastSynchronization)
        {
        }

        public string Domain { get; set; }

        public string User { get; set; }

        public string Password { get; set; }
    }
}
