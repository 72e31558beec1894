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
    }
}
