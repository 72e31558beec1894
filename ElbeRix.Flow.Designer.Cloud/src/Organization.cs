/*
 * Immutable organization record that pairs a Guid identifier with a name; ToString returns the
 * name, so lists and bindings display it.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class Organization
    {
        public Organization(Guid id, string name)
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
