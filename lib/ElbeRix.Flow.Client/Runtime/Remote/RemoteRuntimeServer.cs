/*
 * Serves treasure downloads from the repository behind the remote channel: GetTreasure looks the
 * bytes up under the repository's treasure lock and passes them to the caller's reader as a
 * read-only stream.
 */
using System;
using System.IO;
using ElbeRix.Flow.Communication.Interfaces;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Client.Runtime.Remote
{
    /// <summary>
    /// The runtime server reached through a remote channel; the serializer is the one the client's
    /// calls use.
    /// </summary>
    public class RemoteRuntimeServer : IRuntimeServer<Guid>
    {
        private readonly RemoteChannel channel;

        public RemoteRuntimeServer(RemoteChannel channel, ISerializer serializer)
        {
            this.channel = channel;
            Serializer = serializer;
        }

        public ISerializer Serializer { get; }

        public void GetTreasure(Guid sittingKey, Guid treasureId, Guid? processIdentity, Action<Stream> reader)
        {
            byte[] data;
            // Only the lookup runs under the lock; the reader runs after it, so a slow reader does
            // not hold up uploads that lock the same dictionary.
            lock (channel.Server.Treasures)
            {
                if (!channel.Server.Treasures.TryGetValue(treasureId, out data))
                    throw new InvalidOperationException("The server holds no treasure " + treasureId);
            }
            using (var stream = new MemoryStream(data, false))
                reader(stream);
        }
    }
}
