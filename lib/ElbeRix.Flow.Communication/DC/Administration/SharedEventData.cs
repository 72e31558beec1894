using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// What a system event hands its workflow: the event, the user it runs as, its start
    /// parameters and the state of the workflow version it starts.
    /// </summary>
    [Serializable]
    public class SharedEventData
    {
        public string EventName { get; set; }

        /// <summary>
        /// The check-in time of the workflow version; null when no version is linked.
        /// </summary>
        public DateTime? Timestamp { get; set; }

        public int Version { get; set; }

        public string CreatedBy { get; set; }

        public string Login { get; set; }

        public string Status { get; set; }

        public Guid WorkflowVersionIdentifier { get; set; }

        public string Errors { get; set; }

        /// <summary>
        /// The start parameters as a variable schema.
        /// </summary>
        public string StartParameters { get; set; }
    }
}
