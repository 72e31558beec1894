/*
 * Holds a synchronization source's schedule settings: start hour and minute, whether scheduling is
 * active, and a last-synchronization text that the ReadOnly attribute marks read-only for property
 * display.
 */
using ElbeRix.Framework;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.Model
{
    public class DesignerSyncSourceBase
    {
        //Hour should be in 24-hour notation
        [FriendlyName("Start Hour (24h)"), Category("Synchronization")]
        public int SyncHour { get; set; }

        [FriendlyName("Start Minute"), Category("Synchronization")]
        public int SyncMinute { get; set; }

        /// <summary>
        /// ReadOnly(true) only affects property display, because the setter stays public for code.
        /// </summary>
        [FriendlyName("Last Synchronization"), Category("Synchronization"), ReadOnly(true)]
        public string LastSynchronization { get; set; }

        [FriendlyName("Activate"), Category("Synchronization")]
        public bool ScheduleSync { get; set; }

        /// <summary>
        /// Values are stored exactly as passed, and nothing here checks that the hour lies in 0–23
        /// or the minute in 0–59.
        /// </summary>
        public DesignerSyncSourceBase(int syncHour, 
                                      int syncMinute, 
                                      string lastSynchronization, 
                                      bool scheduleSync)
        {
            SyncHour = syncHour;
            SyncMinute = syncMinute;
            LastSynchronization = lastSynchronization;
            ScheduleSync = scheduleSync;
        }
    }
}
