using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Which workflow the server starts on a system event, as which user, with which start
    /// parameters.
    /// </summary>
    [Serializable]
    public class SharedEventConfiguration
    {
        /// <summary>
        /// The event's name, e.g. "Order_Created"; it names the configuration.
        /// </summary>
        public string EventName { get; set; }

        public Guid WorkflowVersionIdentifier { get; set; }

        /// <summary>
        /// The user the workflow runs as.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// The parameters the event hands the workflow, as a variable schema.
        /// </summary>
        public string StartParameters { get; set; }
    }
}
