using System.Diagnostics.CodeAnalysis;
namespace Engine.Scripting2.Runtime
{
    // An immutable blob of bytes, held either as in-memory content or as an
    // entry in external storage. `Read` is asynchronous because obtaining the
    // content may mean a store round-trip; `Length` is answerable from either
    // form without loading the content.
    public abstract class Binary
    {
        /// <summary>
        /// A single shared zero-length in-memory blob.
        /// </summary>
        public static Binary Empty { get; } = new InMemoryBinary([]);

        protected Binary()
        {
        }

        /// <summary>
        /// Each call returns a new stream that the caller disposes.
        /// </summary>
        public abstract Task<Stream> Read();

        // The blob's length in bytes — from the loaded content, or, when the
        // value is held by storage, the stored entry's length.
        public abstract int Length { get; }

        /// <summary>
        /// Dispatches to the visitor overload for the blob's form: raw bytes, or store, entry id
        /// and length.
        /// </summary>
        internal abstract T Accept<T>(IValueVisitor<T> visitor);
        internal abstract T Accept<T>(ITopDownValueVisitor<T> visitor);

        // The bytes, when they are held in memory.
        public abstract bool IsInMemory([NotNullWhen(true)] out byte[]? bytes);

        // The blob's entry within external storage, when it is held there:
        // the identity to reference it by and the store to read it from.
        // Absent for an in-memory blob.
        public abstract bool IsStored([NotNullWhen(true)] out StorageEntryId? id,
                                      [NotNullWhen(true)] out IStorageReader? storageReader);
    }
}
