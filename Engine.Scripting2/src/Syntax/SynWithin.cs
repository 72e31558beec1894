/*
 * Syntax node pairing a scope expression with an inner expression, handled by the interpreter's
 * Within case and rebuilt by MapChildren.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynWithin : SynExpr
{
    public SynWithin(Located<ISynExpr> scope, Located<ISynExpr> inner)
    {
        Scope = scope;
        Inner = inner;
    }

    public Located<ISynExpr> Scope { get; }

    public Located<ISynExpr> Inner { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Within(context, Scope, Inner);
    /// <summary>
    /// Maps the scope first and then the inner expression, and returns a new node holding both
    /// results.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childScope = await f(Scope);
        var childInner = await f(Inner);
        return new SynWithin(childScope, childInner);
    }
}
