using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// A connector error that keeps only its message, so it crosses AppDomain and process borders
    /// without the back end's own exception types.
    /// </summary>
    [Serializable]
    public class PortableConnectorException : ConnectorException
    {
        public PortableConnectorException(string message) : base(message)
        {
        }

        protected PortableConnectorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
