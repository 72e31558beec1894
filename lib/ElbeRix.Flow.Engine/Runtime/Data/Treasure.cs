using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A handle on a piece of binary data kept by an <see cref="ITreasurer"/>.
    /// </summary>
    [Serializable]
    public class Treasure
    {
        public Treasure(Guid identity, long length)
        {
            Identity = identity;
            Length = length;
        }

        public Guid Identity { get; }

        public long Length { get; }

        public override bool Equals(object obj) => obj is Treasure other && other.Identity == Identity;

        public override int GetHashCode() => Identity.GetHashCode();
    }
}
