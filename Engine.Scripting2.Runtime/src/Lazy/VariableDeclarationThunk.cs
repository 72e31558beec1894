/*
 * A lazy binding for a variable: when first read, its expression is interpreted and the result
 * forced synchronously, with the binding name given as the description. The value is always Some.
 */
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Lazy;

internal sealed class VariableDeclarationThunk : ILazyValueThunk
{
    private readonly EvalInterpreter _interpreter;
    private readonly ISynExpr _expression;
    private readonly string _name;

    public VariableDeclarationThunk(EvalInterpreter interpreter, ISynExpr expression, string name)
    {
        _interpreter = interpreter;
        _expression = expression;
        _name = name;
    }

    public bool IncludeInKnownNames => true;

    public Maybe<Value> Force() =>
        Maybe.Some(RuntimeModuleInterpreter.ForceSync(
            _expression.Interpret(_interpreter, EvalContext.Instance),
            $"binding '{_name}'"));
}
