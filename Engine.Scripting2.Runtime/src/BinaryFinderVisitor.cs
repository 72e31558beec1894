/*
 * Walks a value top-down and streams the storage entry id of each stored binary it meets,
 * recursing into records, lists and asynchronous sequences by passing itself back through Accept.
 * Nulls, scalars, in-memory bytes and functions yield nothing. Ids come out lazily in traversal
 * order, and nothing removes duplicates, so a binary reached twice is reported twice.
 */
namespace Engine.Scripting2.Runtime
{
    internal class BinaryFinderVisitor : ITopDownValueVisitor<IAsyncEnumerable<StorageEntryId>>
    {
        public IAsyncEnumerable<StorageEntryId> VisitNull()
            => AsyncEnumerable.Empty<StorageEntryId>();

        public IAsyncEnumerable<StorageEntryId> Visit(decimal numeric)
            => AsyncEnumerable.Empty<StorageEntryId>();

        public IAsyncEnumerable<StorageEntryId> Visit(string text)
            => AsyncEnumerable.Empty<StorageEntryId>();

        public IAsyncEnumerable<StorageEntryId> Visit(bool boolean)
            => AsyncEnumerable.Empty<StorageEntryId>();

        public IAsyncEnumerable<StorageEntryId> Visit(DateTimeOffset dateTime)
            => AsyncEnumerable.Empty<StorageEntryId>();

        public IAsyncEnumerable<StorageEntryId> Visit(byte[] bytes)
            => AsyncEnumerable.Empty<StorageEntryId>();

        /// <summary>
        /// A stored binary is a leaf: it contributes its own id without reading the store.
        /// </summary>
        public IAsyncEnumerable<StorageEntryId> Visit(IStorageReader storageReader, StorageEntryId entryId, int length)
            => AsyncEnumerable.Repeat(entryId, 1);

        public async IAsyncEnumerable<StorageEntryId> Visit(IReadOnlyDictionary<string, Value> record)
        {
            // Only the values are searched, in the dictionary's enumeration order; keys are
            // strings and cannot hold binaries.
            foreach (var (_, value) in record)
            {
                await foreach (var found in value.Accept(this))
                    yield return found;
            }
        }

        public IAsyncEnumerable<StorageEntryId> Visit(IAsyncEnumerable<Value> sequence, Typing.Tau elementType)
            => sequence.SelectMany(s => s.Accept(this));

        public async IAsyncEnumerable<StorageEntryId> Visit(IReadOnlyList<Value> sequence, Typing.Tau elementType)
        {
            foreach (var item in sequence)
            {
                await foreach (var found in item.Accept(this))
                    yield return found;
            }
        }

        public IAsyncEnumerable<StorageEntryId> Visit(IFunctionImplementation function)
            => AsyncEnumerable.Empty<StorageEntryId>();
    }
}
