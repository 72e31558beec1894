/*
 * Syntax node for an assert statement that keeps the keyword location and the checked expression.
 * Interpret hands both to the interpreter's Assertion callback, and the interpreter picks the
 * result type.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class AssertStatement : Statement
{
    public AssertStatement(Location assertKeyword, Located<ISynExpr> expression)
    {
        AssertKeyword = assertKeyword;
        Expression = expression;
    }

    /// <summary>
    /// Reports no nested statements; the asserted expression is reported only through
    /// AllExpressions.
    /// </summary>
    public override IEnumerable<IStatement> AllStatements => [];

    public Location AssertKeyword { get; }

    public Located<ISynExpr> Expression { get; }

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.Assertion(context, this.AssertKeyword, this.Expression);

    public override IEnumerable<ISynExpr> AllExpressions => this.Expression.Item.Yield();
}
