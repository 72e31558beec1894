/*
 * Carries the numeric HTTP status of a failed call so callers can filter on it, as Save does for
 * 404 and 423.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    [Serializable]
    public class HttpFailureException : Exception
    {
        public int StatusCode { get; }
        
        public HttpFailureException(string message, int statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        protected HttpFailureException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
