using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// When the server starts a machine workflow on its own, and how that went last.
    /// </summary>
    [Serializable]
    public class SharedFlowServerObjectScheduleConfiguration
    {
        public Guid ServerObjectIdentifier { get; set; }

        /// <summary>
        /// False keeps the settings but stops the server from starting the workflow.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The login of the machine user the workflow runs as.
        /// </summary>
        public string MachineUser { get; set; }

        /// <summary>
        /// The first start (local time).
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Minutes between two starts; 0 starts the workflow once, at StartTime.
        /// </summary>
        public int IntervalMinutes { get; set; }

        /// <summary>
        /// The server's account of the schedule (last run and its outcome); kept by the server.
        /// </summary>
        public string Status { get; set; }
    }
}
