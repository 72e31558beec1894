/*
 * Extracts a member path such as a.b.c from an expression. Identifiers start a path and dot
 * accesses extend it. The base is given None as its default and a Combine that always yields None,
 * so composite expressions produce no path.
 */
namespace Engine.Scripting2.Typing;
using System.Collections.Generic;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Parsing;

internal sealed class FindMemberPathInterpreter
    : DefaultExpressionInterpreter<Maybe<MemberPath>, Unit>
{
    public static FindMemberPathInterpreter Instance { get; } = new();

    private FindMemberPathInterpreter() : base(Maybe.None, Combine)
    {
    }

    public override Maybe<MemberPath> Identifier(Unit context, Located<string> name)
    {
        return new MemberPath(name.Item);
    }

    public override Maybe<MemberPath> Dot(Unit context, Located<ISynExpr> container, Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        // The container's path gets the member appended; a dot with no member name yet, or a
        // container with no path, gives None.
        return container.Item.Interpret(this, context)
            .Bind(m => member.Item.Select(m.Append));
    }

    public override Maybe<MemberPath> MemberCall(
        Unit context,
        Located<ISynExpr> container,
        Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments,
        Located<Unit> dotCharacter)
    {
        // Calls are never paths, even a.b().
        return Maybe.None;
    }

    private static Maybe<MemberPath> Combine(
        Maybe<MemberPath> left,
        Maybe<MemberPath> right)
    {
        return Maybe.None;
    }
}
