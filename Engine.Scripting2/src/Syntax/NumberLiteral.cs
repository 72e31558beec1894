/*
 * Syntax node for a decimal literal that keeps its source location and hands the located value to
 * the interpreter's Number case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class NumberLiteral : SynExpr
{
    public NumberLiteral(Located<decimal> value)
    {
        Value = value;
    }

    public Located<decimal> Value { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Number(context, Value);

    public override string ToString() => Value.Item.ToString();
}
