/*
 * Leaf node for a located boolean literal. Interpret passes the value to Boolean, and MapChildren
 * returns this same node because it has no child expressions.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynBooleanLiteral
	: SynExpr
{
	public SynBooleanLiteral(Located<bool> value)
	{
		Value = value;
	}

	public Located<bool> Value { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Boolean(context, Value);

	public override ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
		=> new((ISynExpr)this);
}
