/*
 * Dotted type name stored as a linked chain, where each part holds its own name and an optional
 * parent part.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public sealed class QualifiedTypeName
{
    public QualifiedTypeName(Located<string> name, Maybe<QualifiedTypeName> parent)
    {
        Name = name;
        Parent = parent;
    }

    public Located<string> Name { get; }

    public Maybe<QualifiedTypeName> Parent { get; }
}
