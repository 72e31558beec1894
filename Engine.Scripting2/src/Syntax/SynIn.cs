/*
 * Node testing whether a value occurs in a sequence. The factory's left operand becomes Value and
 * its right operand becomes Sequence. Interpret dispatches to the interpreter's In, and
 * MapChildren rewrites both.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynIn(Located<ISynExpr> value, Located<ISynExpr> sequence) : SynExpr
{
    public Located<ISynExpr> Value { get; } = value;
    public Located<ISynExpr> Sequence { get; } = sequence;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.In(context, Value, Sequence);

    /// <summary>
    /// Value is mapped before Sequence, which matches source order for an expression of the form
    /// "value in sequence".
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynIn(
            await f(Value),
            await f(Sequence));
}
