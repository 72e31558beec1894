using System;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// A failure whose message is meant for the user as it stands (shown in a message box rather
    /// than as a crash); DetailText may carry the underlying cause.
    /// </summary>
    [Serializable]
    public class FlowClientUserMessageException : Exception
    {
        public FlowClientUserMessageException(string message) : base(message)
        {
        }

        public FlowClientUserMessageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// True when the user caused the failure (wrong input) rather than the system.
        /// </summary>
        public bool IsUserError { get; set; }

        public string DetailText { get; set; }
    }
}
