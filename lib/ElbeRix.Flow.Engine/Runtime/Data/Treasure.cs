using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A handle on a piece of binary data kept by an <see cref="ITreasurer"/>.
    /// </summary>
    [Serializable]
    public class Treasure
    {
        public Treasure(Guid identifier, long length)
        {
            Identifier = identifier;
            Length = length;
        }

        public Guid Identifier { get; }

        public long Length { get; }

        public override bool Equals(object obj) => obj is Treasure other && other.Identifier == Identifier;

        public override int GetHashCode() => Identifier.GetHashCode();
    }
}
