using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// When users are synchronised from a directory.
    /// </summary>
    [Serializable]
    public class SharedAdSyncConfig
    {
        public SharedAdSyncConfig()
        {
        }

        public SharedAdSyncConfig(bool scheduleSync, int syncHour, int syncMinute, string lastSynchronization)
        {
            this.ScheduleSync = scheduleSync;
            this.SyncHour = syncHour;
            this.SyncMinute = syncMinute;
            this.LastSynchronization = lastSynchronization;
        }

        public bool ScheduleSync { get; set; }

        public int SyncHour { get; set; }

        public int SyncMinute { get; set; }

        public string LastSynchronization { get; set; }

        /// <summary>
        /// Distinguished name of the directory group whose members get the role.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Path of the role the group's members get.
        /// </summary>
        public string RolePath { get; set; }

        /// <summary>
        /// The directory the group is read from.
        /// </summary>
        public SharedSyncSource SharedSyncSource { get; set; }
    }
}
