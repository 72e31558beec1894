/*
 * Syntax node for testing a value against a sequence expression, forwarded with both located
 * operands to the interpreter's NotIn case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynNotIn : SynExpr
{
    public SynNotIn(Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        Value = value;
        Sequence = sequence;
    }

    public Located<ISynExpr> Value { get; }

    public Located<ISynExpr> Sequence { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.NotIn(context, Value, Sequence);

    /// <summary>
    /// The value is mapped before the sequence, and both results go into a new node in the same
    /// roles.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childValue = await f(Value);
        var childSequence = await f(Sequence);
        return new SynNotIn(childValue, childSequence);
    }
}
