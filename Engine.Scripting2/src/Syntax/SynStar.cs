/*
 * Syntax node wrapping one private inner expression, which is reachable only through the
 * interpreter's Star case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class SynStar : SynExpr
{
    private readonly Located<ISynExpr> _inner;

    public SynStar(Located<ISynExpr> inner)
    {
        _inner = inner;
    }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Star(context, _inner);
}
