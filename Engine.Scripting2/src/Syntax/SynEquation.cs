/*
 * Equality node. The two operands go to the interpreter's Equal, and ToString gives Eq(left,
 * right) from the unlocated items. MapChildren builds a new node with left mapped before right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynEquation
	: SynExpr
{
	public SynEquation(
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
		=> interpreter.Equal(context, Left, Right);

	public override string ToString()
		=> $"Eq({Left.Item}, {Right.Item})";

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynEquation(
			await f(Left),
			await f(Right)
		);
	}
}
