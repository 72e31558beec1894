using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// One run of a monitored application, with its text fields.
    /// </summary>
    [Serializable]
    public class SharedMonitoringApplicationInstance
    {
        public Guid ApplicationIdentifier { get; set; }

        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
    }
}
