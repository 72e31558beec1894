/*
 * Exception with no message or data of its own, plus the protected constructor that serialization
 * needs.
 */
using System;
using System.Runtime.Serialization;

namespace ElbeRix.Flow.Designer.Cloud
{
    [Serializable]
    public class VersionLockedException : Exception
    {
        public VersionLockedException()
        {
        }

        protected VersionLockedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
