/*
 * Binary composition node whose operands go to the interpreter's Composition. ToString shows only
 * the unlocated items, for example Composition(f, g), and MapChildren awaits the left mapping
 * before the right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynComposition
	: SynExpr
{
	public SynComposition(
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
		=> interpreter.Composition(context, Left, Right);

	public override string ToString()
		=> $"Composition({Left.Item}, {Right.Item})";

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynComposition(
			await f(Left),
			await f(Right)
		);
	}
}
