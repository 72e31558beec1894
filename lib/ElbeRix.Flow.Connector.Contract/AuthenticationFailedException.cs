/*
 * Signals that a connector's back end refused its credentials; because it derives from
 * ConnectorException, any handler catching ConnectorException also catches it.
 */
using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// The connector's back end refused the credentials it was given.
    /// </summary>
    [Serializable]
    public class AuthenticationFailedException : ConnectorException
    {
        public AuthenticationFailedException() : base("Authentication failed")
        {
        }

        public AuthenticationFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Lets the runtime rebuild the exception when it is deserialized, as a [Serializable]
        /// exception needs.
        /// </summary>
        protected AuthenticationFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
