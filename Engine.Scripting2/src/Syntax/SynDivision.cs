/*
 * Division node whose two operands are dispatched to the interpreter's Through. MapChildren
 * returns a new node after mapping the left operand and then the right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynDivision
	: SynExpr
{
	public SynDivision(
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
		=> interpreter.Through(context, Left, Right);

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynDivision(
			await f(Left),
			await f(Right)
		);
	}
}
