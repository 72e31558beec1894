/*
 * Two syntax nodes for except operations. SynExcept pairs a source with an exception expression
 * for the interpreter's Except. SynExceptFiltering pairs a source with a filter expression and an
 * optional, unlocated alias for ExceptWhere. Both rebuild themselves in MapChildren and map the
 * source first.
 */
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynExcept
	: SynExpr
{
	public SynExcept(
		Located<ISynExpr> source,
		Located<ISynExpr> exception
	)
	{
		Source = source;
		Exception = exception;
	}

	public Located<ISynExpr> Source { get; }
	public Located<ISynExpr> Exception { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Except(context, Source, Exception);

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynExcept(
			await f(Source),
			await f(Exception)
		);
	}
}

internal sealed class SynExceptFiltering
	: SynExpr
{
	public SynExceptFiltering(
		Located<ISynExpr> source,
		Located<ISynExpr> filter,
		Maybe<string> sourceAlias
	)
	{
		Source = source;
		Filter = filter;
		SourceAlias = sourceAlias;
	}

	public Located<ISynExpr> Source { get; }
	public Located<ISynExpr> Filter { get; }
	public Maybe<string> SourceAlias { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.ExceptWhere(context, Source, Filter, SourceAlias);

	/// <summary>
	/// The source is mapped before the filter. The alias is not an expression and is carried over
	/// as is.
	/// </summary>
	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynExceptFiltering(
			await f(Source),
			await f(Filter),
			SourceAlias
		);
	}
}
