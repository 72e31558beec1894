/*
 * Determines the single name an expression implicitly carries. An identifier gives its own name,
 * and a dot access gives the member name without looking at the container. Results of sub-parts
 * are merged so that exactly one found name survives; two or more make the result ambiguous.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

internal sealed class ImplicitNameInterpreter : DefaultExpressionInterpreter<
        ImplicitNameInterpreter.FoundName,
        Unit>
{
    public static ImplicitNameInterpreter Instance { get; } = new();
    private ImplicitNameInterpreter() : base(FoundName.NotFound, Combine) { }

    public override FoundName Identifier(Unit context, Located<string> name)
        => new FoundName(name.Item, FoundNameState.Found);

    /// <summary>
    /// member may be None, so a result can be Found while Name holds nothing, as for a dot with no
    /// member name.
    /// </summary>
    public override FoundName Dot(
        Unit context,
        Located<ISynExpr> container,
        Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
        => new FoundName(member.Item, FoundNameState.Found);

    internal class FoundName
    {
        public static FoundName NotFound { get; } = new FoundName(Maybe.None, FoundNameState.NotFound);

        public static FoundName Ambigious { get; } = new FoundName(Maybe.None, FoundNameState.Ambigious);

        public FoundName(Maybe<string> name, FoundNameState state)
        {
            Name = name;
            State = state;
        }

        public Maybe<string> Name { get; }
        public FoundNameState State { get; }

    }
    internal enum FoundNameState
    {
        NotFound,
        Found,
        Ambigious,
    }

    /// <summary>
    /// Ambigious absorbs everything, and two Found results become Ambigious even when their names
    /// match. For example, Found a with NotFound gives Found a, Found a with Found a gives
    /// Ambigious, and NotFound with NotFound gives NotFound.
    /// </summary>
    private static FoundName Combine(FoundName left, FoundName right)
    {
        if (left.State == FoundNameState.Ambigious || right.State == FoundNameState.Ambigious)
        {
            return FoundName.Ambigious;
        }
        if (left.State == FoundNameState.Found && right.State == FoundNameState.Found)
        {
            return FoundName.Ambigious;
        }
        if (left.State == FoundNameState.Found)
        {
            return left;
        }
        if (right.State == FoundNameState.Found)
        {
            return right;
        }
        return FoundName.NotFound;
    }
}
