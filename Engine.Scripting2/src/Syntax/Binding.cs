/*
 * Immutable pair of a located name and the located expression bound to it.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

public sealed class Binding(Located<string> name, Located<ISynExpr> value)
{
    public Located<string> Name { get; } = name;

    public Located<ISynExpr> Value { get; } = value;
}
