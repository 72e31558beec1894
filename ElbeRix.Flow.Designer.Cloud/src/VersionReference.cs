/*
 * Immutable pair of an item id and a version id, as listed in VersionData.Assets.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class VersionReference
    {
        public VersionReference(Guid id, Guid version)
        {
            Id = id;
            Version = version;
        }

        public Guid Id { get; }
        public Guid Version { get; }
    }
}
