using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Framework.DotNet.Storage
{
    /// <summary>
    /// Persistent storage kept in a file store: each subsector is a folder, each key an entry in it.
    /// A read-only storage reads what the store holds and refuses writes and removals.
    /// </summary>
    public class PersistentStorage : IPersistentStorage
    {
        private readonly FileStore store;
        private readonly bool isReadOnly;
        private readonly IReadOnlyList<string> folders;

        public PersistentStorage(FileStore store, bool isReadOnly)
            : this(store, isReadOnly, new string[0])
        {
        }

        private PersistentStorage(FileStore store, bool isReadOnly, IReadOnlyList<string> folders)
        {
            this.store = store;
            this.isReadOnly = isReadOnly;
            this.folders = folders;
        }

        public IPersistentStorage Subsector(string name)
        {
            return new PersistentStorage(store, isReadOnly, folders.Concat(new[] { name }).ToList());
        }

        public IEnumerable<string> Keys => store.GetEntryNames(folders);

        public void Write(string key, string value)
        {
            EnsureWritable();
            store.Write(folders, key, value);
        }

        public string ReadOrNull(string key)
        {
            return store.ReadOrNull(folders, key);
        }

        public void Remove(string key)
        {
            EnsureWritable();
            store.Delete(folders, key);
        }

        private void EnsureWritable()
        {
            if (isReadOnly)
                throw new InvalidOperationException("The storage at " + store.RootDirectoryPath + " is read-only.");
        }
    }
}
