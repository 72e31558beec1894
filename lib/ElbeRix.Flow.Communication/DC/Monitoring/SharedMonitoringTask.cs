using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// An open task: the hand-over it waits at, its process and the user it is pegged to.
    /// </summary>
    [Serializable]
    public class SharedMonitoringTask
    {
        public Guid HandoverIdentity { get; set; }

        public Guid ProcessIdentity { get; set; }

        public string PeggedName { get; set; }

        public SharedExecutionStatus Status { get; set; }
    }
}
