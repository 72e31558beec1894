using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// A task failed for a reason the workflow's user should see (no data, no recipient, ...).
    /// </summary>
    [Serializable]
    public class ConnectorException : Exception
    {
        public ConnectorException(string message) : base(message)
        {
        }

        public ConnectorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ConnectorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
