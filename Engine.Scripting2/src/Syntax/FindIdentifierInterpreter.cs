/*
 * Lists the identifier names found in an expression, one entry per occurrence, with duplicates
 * kept.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

internal sealed class FindIdentifierInterpreter : DefaultExpressionInterpreter<
        System.Collections.Immutable.ImmutableList<string>,
        Unit>
{
    public static FindIdentifierInterpreter Instance { get; } = new();

    private FindIdentifierInterpreter()
        : base(System.Collections.Immutable.ImmutableList<string>.Empty, Combine)
    {
    }

    /// <summary>
    /// Each identifier yields a one-element list, while the Empty seed given to the base stands for
    /// nodes that carry no name.
    /// </summary>
    public override System.Collections.Immutable.ImmutableList<string> Identifier(Unit context, Located<string> name)
        => System.Collections.Immutable.ImmutableList<string>.Empty.Add(name.Item);

    /// <summary>
    /// Concatenates left before right, so combining [x] with [y] gives [x, y].
    /// </summary>
    private static System.Collections.Immutable.ImmutableList<string> Combine(System.Collections.Immutable.ImmutableList<string> left, System.Collections.Immutable.ImmutableList<string> right)
        => left.AddRange(right);
}
