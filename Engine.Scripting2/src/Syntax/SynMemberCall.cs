/*
 * Syntax node for calling a named member on a container expression with argument expressions. All
 * parts, including the located dot, go to the interpreter's MemberCall case.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class SynMemberCall : SynExpr
{
    public SynMemberCall(
        Located<ISynExpr> container,
        Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments,
        Located<Unit> dotCharacter)
    {
        Container = container;
        MemberName = memberName;
        Arguments = arguments;
        DotCharacter = dotCharacter;
    }

    public Located<ISynExpr> Container { get; }

    public Located<string> MemberName { get; }

    public IReadOnlyList<Located<ISynExpr>> Arguments { get; }

    /// <summary>
    /// Carries no value, only the location of the dot between the container and the member name.
    /// </summary>
    public Located<Unit> DotCharacter { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.MemberCall(context, Container, MemberName, Arguments, DotCharacter);
}
