using System;
using System.IO;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Flow.Client.Runtime
{
    /// <summary>
    /// The client's local store of treasures (binary data): the data of each treasure and
    /// whether it is on the server yet, kept in a persistent storage.
    /// </summary>
    public class LocalVault
    {
        private readonly IPersistentStorage data;
        private readonly IPersistentStorage entries;
        private readonly ISerializer serializer;

        public LocalVault(IPersistentStorage storage, ISerializer serializer)
        {
            data = storage.Subsector("data");
            entries = storage.Subsector("entries");
            this.serializer = serializer;
        }

        /// <summary>
        /// Stores what the writer writes as the treasure's data, replacing any before.
        /// </summary>
        public void WriteTreasureData(Guid treasureId, Action<Stream> writer, bool isUploaded)
        {
            using (var stream = new MemoryStream())
            {
                writer(stream);
                data.Write(treasureId.ToString(), Convert.ToBase64String(stream.ToArray()));
                entries.Write(treasureId.ToString(), serializer.Serialize(new VaultEntry { Length = stream.Length, IsUploaded = isUploaded }));
            }
        }

        public bool Contains(Guid treasureId) => data.ReadOrNull(treasureId.ToString()) != null;

        /// <summary>
        /// The stored data for reading; the vault must hold the treasure.
        /// </summary>
        public Stream OpenTreasureData(Guid treasureId)
        {
            var text = data.ReadOrNull(treasureId.ToString()) ?? throw new InvalidOperationException("The vault holds no treasure " + treasureId);
            return new MemoryStream(Convert.FromBase64String(text), false);
        }

        public long GetLength(Guid treasureId) => ReadEntry(treasureId)?.Length ?? 0;

        public bool IsUploaded(Guid treasureId) => ReadEntry(treasureId)?.IsUploaded ?? false;

        public void MarkUploaded(Guid treasureId)
        {
            var entry = ReadEntry(treasureId) ?? throw new InvalidOperationException("The vault holds no treasure " + treasureId);
            entry.IsUploaded = true;
            entries.Write(treasureId.ToString(), serializer.Serialize(entry));
        }

        private VaultEntry ReadEntry(Guid treasureId)
        {
            var text = entries.ReadOrNull(treasureId.ToString());
            return text == null ? null : serializer.Deserialize<VaultEntry>(text);
        }

        public class VaultEntry
        {
            public long Length { get; set; }
            public bool IsUploaded { get; set; }
        }
    }
}
