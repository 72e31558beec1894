namespace Engine.Scripting2.Runtime
{
    // Every external-storage reference reachable through a value — the storage
    // entry ids of every binary, however nested in sequences or records.
    public static class BinaryFinder
    {
        /// <summary>
        /// Yields an id once per occurrence, so a shared entry appears repeatedly.
        /// </summary>
        public static IAsyncEnumerable<StorageEntryId> FindAllStorageEntryIds(this Value value)
            => value.Accept(new BinaryFinderVisitor());
    }
}
