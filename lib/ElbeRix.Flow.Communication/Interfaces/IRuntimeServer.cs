using System;
using System.IO;

namespace ElbeRix.Flow.Communication.Interfaces
{
    /// <summary>
    /// The Flow runtime server as a client calls it; the sitting key tells which client sitting
    /// makes the call.
    /// </summary>
    public interface IRuntimeServer<TSittingKey>
    {
        /// <summary>
        /// Hands the stored data of the treasure to the reader; fails when the server holds no
        /// such treasure.
        /// </summary>
        void GetTreasure(TSittingKey sittingKey, Guid treasureId, Guid? processIdentity, Action<Stream> reader);
    }
}
