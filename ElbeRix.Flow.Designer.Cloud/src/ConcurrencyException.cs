/*
 * Thrown by Save when the design data put does not succeed. Reason holds the put result, so
 * callers can tell a conflict from a removal or a plain failure.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    [Serializable]
    public class ConcurrencyException : Exception
    {
        public PutDesignDataResult Reason { get; }

        public ConcurrencyException(string message, PutDesignDataResult reason) : base(message)
        {
            Reason = reason;
        }

        protected ConcurrencyException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
