/*
 * Holds the located elements of an array literal and passes them unchanged to the interpreter's
 * ArrayLiteral.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynArrayLiteral
	: SynExpr
{
	private readonly IReadOnlyList<Located<ISynExpr>> _elements;

	public SynArrayLiteral(IReadOnlyList<Located<ISynExpr>> elements)
	{
		_elements = elements;
	}

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.ArrayLiteral(context, _elements);

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		// Builds a fresh node instead of altering this one, and the mapped elements keep the order
		// of the original list.
		return new SynArrayLiteral(
			await _elements
				.ToAsyncEnumerable()
				.SelectAwaitWithoutCancellation(f)
				.ToListAsync()
		);
	}
}
