/*
 * Node that evaluates an inner expression alongside a list of named bindings, both handed to the
 * interpreter's Given. MapChildren rewrites every binding value and the inner expression.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynGiven(IReadOnlyList<Binding> bindings, Located<ISynExpr> inner) : SynExpr
{
    private readonly IReadOnlyList<Binding> _bindings = bindings;
    private readonly Located<ISynExpr> _inner = inner;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.Given(context, _inner, _bindings);

    /// <summary>
    /// The bindings are mapped in list order before the inner expression. Each Binding is rebuilt
    /// with its original Name and only its Value passed through f.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynGiven(
            await _bindings.ToAsyncEnumerable().SelectAwaitWithoutCancellation(
                async b => new Binding(
                    b.Name,
                    await f(b.Value)))
                .ToListAsync(),
            await f(_inner));
}
