using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// One run of a monitored application: its process id, its public properties (variable name
    /// to text) and when it started and, once finished, ended.
    /// </summary>
    [Serializable]
    public class SharedMonitoringApplicationInstance
    {
        public Guid ApplicationIdentifier { get; set; }

        public Dictionary<string, string> PublicProperties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The run's process id as text.
        /// </summary>
        public string InstanceIdenfier { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// When the run ended; null while it runs.
        /// </summary>
        public DateTime? EndTimeOrNull { get; set; }
    }
}
