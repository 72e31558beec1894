/*
 * Syntax node for binary addition. Interpret passes both located operands to the interpreter's
 * Plus. MapChildren builds a new node, awaiting f on the left operand before the right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynAddition
	: SynExpr
{
	public SynAddition(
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
		=> interpreter.Plus(context, Left, Right);

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynAddition(
			await f(Left),
			await f(Right)
		);
	}
}
