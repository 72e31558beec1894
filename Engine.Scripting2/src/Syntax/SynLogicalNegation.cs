/*
 * Syntax node for the logical negation of one operand, held privately and reached only through the
 * interpreter's Not case or MapChildren.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynLogicalNegation : SynExpr
{
    private readonly Located<ISynExpr> _value;

    public SynLogicalNegation(Located<ISynExpr> value)
    {
        _value = value;
    }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Not(context, _value);

    /// <summary>
    /// Wraps the transformed operand in a new negation node and leaves this one untouched.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childValue = await f(_value);
        return new SynLogicalNegation(childValue);
    }
}
