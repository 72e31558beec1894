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
        /// The server's account of the schedule (last run and its outcome); kept by the server.
        /// </summary>
        public string Status { get; set; }
    }
}
