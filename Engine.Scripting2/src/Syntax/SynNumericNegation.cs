/*
 * Syntax node for the numeric negation of one privately held operand, handled by the interpreter's
 * Negate case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynNumericNegation : SynExpr
{
    private readonly Located<ISynExpr> _value;

    public SynNumericNegation(Located<ISynExpr> value)
    {
        _value = value;
    }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Negate(context, _value);
    /// <summary>
    /// Builds a new negation around the transformed operand and leaves this node unchanged.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childValue = await f(_value);
        return new SynNumericNegation(childValue);
    }
}
