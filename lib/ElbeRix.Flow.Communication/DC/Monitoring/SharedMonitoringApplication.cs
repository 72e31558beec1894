using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// An application whose runs are monitored.
    /// </summary>
    [Serializable]
    public class SharedMonitoringApplication
    {
        public Guid ApplicationIdentifier { get; set; }

        public string Name { get; set; }
    }
}
