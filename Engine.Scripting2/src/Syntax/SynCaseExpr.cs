/*
 * Represents a case expression as a list of located condition and result pairs plus a required
 * default branch. All of it goes as is to the interpreter's Case.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

public sealed class SynCase
{
	public SynCase(Located<ISynExpr> condition, Located<ISynExpr> result)
	{
		Condition = condition;
		Result = result;
	}

	public Located<ISynExpr> Condition { get; }
	public Located<ISynExpr> Result { get; }
}

internal sealed class SynCaseExpr
	: SynExpr
{
	private readonly IReadOnlyList<Located<SynCase>> _cases;
	private readonly Located<ISynExpr> _defaultCase;

	public SynCaseExpr(
		IReadOnlyList<Located<SynCase>> cases,
		Located<ISynExpr> defaultCase
	)
	{
		_cases = cases;
		_defaultCase = defaultCase;
	}

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Case(context, _cases, _defaultCase);

	/// <summary>
	/// Each case is mapped in list order, condition before result. C# evaluates arguments left to
	/// right, so the default branch is mapped after every case.
	/// </summary>
	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynCaseExpr(
			await _cases
				.ToAsyncEnumerable()
				.SelectAwaitWithoutCancellation(async c =>
				{
					var condition = await f(c.Item.Condition);
					var result = await f(c.Item.Result);
					// Replace keeps each case's original location while swapping in the rebuilt
					// pair.
					return c.Replace(new SynCase(condition, result));
				})
				.ToListAsync(),
			await f(_defaultCase)
		);
	}
}
