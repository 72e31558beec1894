/*
 * Immutable pairing of an item with a version Guid, both fixed by the constructor.
 */
using System;


namespace ElbeRix.Flow.Designer
{
    public class Versioned<T>
    {
        public Versioned(T item, Guid version)
        {
            Item = item;
            Version = version;
        }

        public T Item
        {
            get;
        }

        public Guid Version
        {
            get;
        }
    }
}
