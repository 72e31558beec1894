using System.Diagnostics.CodeAnalysis;
namespace Engine.Scripting2.Runtime
{
    // A blob whose content is held by external storage: identity is the
    // entry id alone, and the length is carried so it can be known without
    // loading the content. Read fetches the content from the store each time.
    internal class StoredBinary : Binary
    {
        private readonly StorageEntryId _id;
        private readonly IStorageReader _storageReader;
        private readonly int _length;

        public StoredBinary(StorageEntryId id, IStorageReader storageReader, int length)
        {
            _id = id;
            _storageReader = storageReader;
            _length = length;
        }

        /// <summary>
        /// Two stored blobs are equal when their entry ids match, regardless of reader or recorded
        /// length.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is StoredBinary that && _id.Equals(that._id);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        /// <summary>
        /// Reported from the value given at construction; the store is not consulted.
        /// </summary>
        public override int Length => _length;

        public override Task<Stream> Read()
        {
            // Each call goes to the store again; nothing is cached here.
            return _storageReader.Read(_id);
        }

        /// <summary>
        /// Passes the reader, id and length so visitors can reference the entry without reading its
        /// content.
        /// </summary>
        internal override T Accept<T>(IValueVisitor<T> visitor) => visitor.Visit(_storageReader, _id, _length);

        internal override T Accept<T>(ITopDownValueVisitor<T> visitor) => visitor.Visit(_storageReader, _id, _length);

        public override bool IsInMemory([NotNullWhen(true)] out byte[]? bytes) { bytes = null; return false; }

        public override bool IsStored([NotNullWhen(true)] out StorageEntryId? id,
                                      [NotNullWhen(true)] out IStorageReader? storageReader) { id = _id; storageReader = _storageReader; return true; }
    }
}
