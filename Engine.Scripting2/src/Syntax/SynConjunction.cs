/*
 * Logical-and node. Interpret routes both operands to the interpreter's And, and ToString prints
 * And(left, right) from the unlocated items. MapChildren returns a new node with the left operand
 * mapped first.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynConjunction
	: SynExpr
{
	public SynConjunction(
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		Left = left;
		Right = right;
	}

	public Located<ISynExpr> Left { get; }
	public Located<ISynExpr> Right { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.And(context, Left, Right);

	public override string ToString()
		=> $"And({Left.Item}, {Right.Item})";

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynConjunction(
			await f(Left),
			await f(Right)
		);
	}
}
