using ElbeRix.Flow.Communication.DC.Administration;
using System.Collections.Generic;
using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// What is known of an open task.
    /// </summary>
    [Serializable]
    public class SharedMonitoringTaskDetails
    {
        public SharedMonitoringTask Task { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// The task's public variables, name to display value.
        /// </summary>
        public Dictionary<string, string> PublicVariables { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The roles the task is assigned to.
        /// </summary>
        public List<SharedRole> Roles { get; set; } = new List<SharedRole>();
    }
}
