/*
 * Syntax node for a parenthesized expression. It keeps the inner expression as a separate node, so
 * the interpreter's Parenthesized case sees the grouping.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynParenthesized : SynExpr
{
    public SynParenthesized(Located<ISynExpr> inner)
    {
        Inner = inner;
    }

    public Located<ISynExpr> Inner { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Parenthesized(context, Inner);

    /// <summary>
    /// Rewrites only the inner expression and wraps the result in a new parenthesized node.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childInner = await f(Inner);
        return new SynParenthesized(childInner);
    }
}
