/*
 * Syntax node for break that carries only a source location, which Interpret passes to the
 * interpreter's Break callback; it reports no nested statements or expressions.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class BreakStatement : Statement
{
    private readonly Located<Unit> _location;

    public BreakStatement(Located<Unit> location)
    {
        _location = location;
    }

    public override IEnumerable<IStatement> AllStatements => [];

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.Break(context, _location);

    public override IEnumerable<ISynExpr> AllExpressions => [];
}
