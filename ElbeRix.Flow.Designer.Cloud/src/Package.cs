/*
 * Immutable package record holding a Guid id and a name; ToString returns the name for display.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class Package
    {
        public Package(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
