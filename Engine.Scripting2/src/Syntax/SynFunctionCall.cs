/*
 * Node for calling a function expression with a list of argument expressions. Interpret passes
 * both, unevaluated, to the interpreter's FunctionCall, and MapChildren rebuilds the node from f's
 * results.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynFunctionCall : SynExpr
{
    public SynFunctionCall(Located<ISynExpr> functionExpr, IReadOnlyList<Located<ISynExpr>> arguments)
    {
        FunctionExpr = functionExpr;
        Arguments = arguments;
    }

    public Located<ISynExpr> FunctionExpr { get; }
    public IReadOnlyList<Located<ISynExpr>> Arguments { get; }

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.FunctionCall(context, FunctionExpr, Arguments);

    /// <summary>
    /// The function expression is mapped first, then each argument in list order, each awaited
    /// before the next starts. Argument count and order are preserved, and an empty argument list
    /// stays empty.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynFunctionCall(
            await f(FunctionExpr),
            await Arguments.ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(f)
                .ToArrayAsync());
}
