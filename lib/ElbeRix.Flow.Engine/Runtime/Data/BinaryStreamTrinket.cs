using System;
using System.IO;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Binary data (a file's contents). The bytes are not held here: each Read opens a new
    /// stream from the source, which the caller disposes.
    /// </summary>
    [Serializable]
    public class BinaryStreamTrinket : Trinket
    {
        [NonSerialized]
        private readonly Func<Stream> open;

        public BinaryStreamTrinket(Func<Stream> open)
        {
            this.open = open ?? throw new ArgumentNullException(nameof(open));
        }

        private BinaryStreamTrinket(Treasure treasure, ITreasurer treasurer) : this(() => treasurer.OpenTreasure(treasure))
        {
            Treasure = treasure;
        }

        /// <summary>
        /// Binary data kept by a treasurer.
        /// </summary>
        public static BinaryStreamTrinket FromTreasure(Treasure treasure, ITreasurer treasurer)
        {
            if (treasure == null) throw new ArgumentNullException(nameof(treasure));
            if (treasurer == null) throw new ArgumentNullException(nameof(treasurer));
            return new BinaryStreamTrinket(treasure, treasurer);
        }

        public static BinaryStreamTrinket FromBytes(byte[] data)
        {
            return new BinaryStreamTrinket(() => new MemoryStream(data, false));
        }

        /// <summary>
        /// The treasure behind this data, or null when it comes from elsewhere.
        /// </summary>
        public Treasure Treasure { get; }

        public Stream Read() => open();

        public byte[] ReadAllBytes()
        {
            using (var stream = Read())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public override object ToNativeType() => ReadAllBytes();
    }
}
