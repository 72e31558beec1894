using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// A connector instance's configuration lacks a setting or holds one it cannot use.
    /// </summary>
    [Serializable]
    public class ConnectorConfigurationException : ConnectorException
    {
        public ConnectorConfigurationException(string message) : base(message)
        {
        }

        protected ConnectorConfigurationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
