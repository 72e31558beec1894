/*
 * Syntax node for a do statement wrapping a single expression. Interpret forwards it to the
 * interpreter's Do callback, and that expression is the only one reported, with no nested
 * statements.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class DoStatement : Statement
{
    public DoStatement(Located<ISynExpr> expression)
    {
        Expression = expression;
    }

    public override IEnumerable<IStatement> AllStatements => [];

    public override IEnumerable<ISynExpr> AllExpressions => this.Expression.Item.Yield();

    public Located<ISynExpr> Expression { get; }

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.Do(context, Expression);
}
