/*
 * Holds a blob's bytes directly: Read needs no store access, IsInMemory always yields the array,
 * and visitors receive the raw bytes.
 */
using System.Diagnostics.CodeAnalysis;
namespace Engine.Scripting2.Runtime
{
    // A blob as actual in-memory content, compared by its bytes.
    internal class InMemoryBinary : Binary
    {
        private readonly byte[] _bytes;

        public InMemoryBinary(byte[] bytes)
        {
            _bytes = bytes;
        }

        public override int Length => _bytes.Length;

        public override Task<Stream> Read()
        {
            // Each call gets its own MemoryStream over the same array, so separate readers do not
            // share a position.
            return Task.FromResult((Stream)new MemoryStream(_bytes));
        }

        internal override T Accept<T>(IValueVisitor<T> visitor) => visitor.Visit(_bytes);

        internal override T Accept<T>(ITopDownValueVisitor<T> visitor) => visitor.Visit(_bytes);

        public override bool Equals(object? obj)
        {
            // Equality holds only against another in-memory blob; a stored blob with identical
            // bytes is never equal.
            return obj is InMemoryBinary that
                && _bytes.AsSpan().SequenceEqual(that._bytes);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            // Hashing every byte keeps the hash consistent with content equality, at a cost that
            // grows with length.
            hash.AddBytes(_bytes);
            return hash.ToHashCode();
        }

        public override bool IsInMemory([NotNullWhen(true)] out byte[]? bytes) { bytes = _bytes; return true; }

        public override bool IsStored([NotNullWhen(true)] out StorageEntryId? id,
                                      [NotNullWhen(true)] out IStorageReader? storageReader) { id = null; storageReader = null; return false; }
    }
}
