/*
 * Names a namespace as a name plus an optional parent, forming a chain from a namespace up to its
 * root; equality and hashing follow the whole chain.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

public sealed class TypeNamespace : IEquatable<TypeNamespace>
{
    public TypeNamespace(string name, Maybe<TypeNamespace> parent)
    {
        this.Name = name;
        this.Parent = parent;
    }

    public TypeNamespace(string name)
        : this(name, Maybe.None)
    { }

    public string Name { get; }
    public Maybe<TypeNamespace> Parent { get; }

    /// <summary>
    /// Two namespaces are equal when their names match ordinally and their parents are equal, so b
    /// under a differs from a root b. Null never compares equal.
    /// </summary>
    public bool Equals(TypeNamespace? other)
    {
        if (other != null && other.Name.Equals(this.Name))
            return other.Parent.Equals(this.Parent);

        return false;
    }

    public override bool Equals(object? obj)
    {
        return obj is TypeNamespace other && this.Equals(other);
    }

    /// <summary>
    /// Combines the name hash with the parent hash, so equal namespaces get equal codes.
    /// </summary>
    public override int GetHashCode()
    {
        return this.Name.GetHashCode() ^ this.Parent.GetHashCode();
    }
}
