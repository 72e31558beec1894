/*
 * Concatenation node over any number of located operands, which are passed whole to the
 * interpreter's Concat.
 */
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynConcat
	: SynExpr
{
	public SynConcat(IReadOnlyList<Located<ISynExpr>> operands)
	{
		Operands = operands;
	}

	public IReadOnlyList<Located<ISynExpr>> Operands { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Concat(context, Operands);

	/// <summary>
	/// Prints items without locations: operands a, b, c give Concat(a, b, c), and an empty list
	/// gives Concat().
	/// </summary>
	public override string ToString()
		=> "Concat(" + string.Join(", ", Operands.Select(o => o.Item)) + ")";

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		// The list is pre-sized to the operand count. Each await finishes before the next operand
		// is mapped, so f sees the operands strictly in order.
		var mappedOperands = new List<Located<ISynExpr>>(Operands.Count);
		foreach (var op in Operands)
			mappedOperands.Add(await f(op));

		return new SynConcat(mappedOperands);
	}
}
