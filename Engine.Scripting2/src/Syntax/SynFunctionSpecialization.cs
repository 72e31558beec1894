/*
 * Node that applies type arguments to a function expression. Interpret passes both to the
 * interpreter's FunctionSpecialization, and MapChildren rewrites only the function part.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

internal sealed class SynFunctionSpecialization : SynExpr
{
    public SynFunctionSpecialization(
        Located<ISynExpr> functionExpression,
        IReadOnlyCollection<Located<TypeExpression>> arguments)
    {
        FunctionExpression = functionExpression;
        Arguments = arguments;
    }

    public Located<ISynExpr> FunctionExpression { get; }
    public IReadOnlyCollection<Located<TypeExpression>> Arguments { get; }

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.FunctionSpecialization(context, FunctionExpression, Arguments);

    /// <summary>
    /// The arguments are type expressions, not ISynExpr, so f cannot apply to them. The same
    /// collection instance is reused in the new node.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynFunctionSpecialization(
            await f(FunctionExpression),
            Arguments);
}
