/*
 * Logical-or node. Interpret sends both operands to the interpreter's Or, and ToString prints
 * Or(left, right) using only the items. MapChildren rebuilds the node, mapping left before right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynDisjunction
	: SynExpr
{
	public SynDisjunction(
		Located<ISynExpr> left,
		Located<ISynExpr> right
	)
	{
		Left = left;
		Right = right;
	}

	public Located<ISynExpr> Left { get; }
	public Located<ISynExpr> Right { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Or(context, Left, Right);

	public override string ToString()
		=> $"Or({Left.Item}, {Right.Item})";

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynDisjunction(
			await f(Left),
			await f(Right)
		);
	}
}
