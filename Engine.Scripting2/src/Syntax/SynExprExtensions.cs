/*
 * Extension helpers over ISynExpr. Most are shape tests that match one concrete node type and copy
 * its parts into out parameters, returning false with defaults otherwise. None of them look
 * through parentheses. Others run a shared interpreter instance over the tree to print it, find a
 * member path or implicit name, or collect identifiers. FindLazySourceIdentifiers combines the
 * shape tests to walk down to the identifiers a lazily evaluated value draws from.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Syntax;

public static class SynExprExtensions
{
	/// <summary>
	/// Matches only a bare SynIdentifier. A parenthesised (x) returns false unless PeelParentheses
	/// runs first.
	/// </summary>
	public static bool IsSingleIdentifier(this ISynExpr expr, [NotNullWhen(true)] out string? name)
	{
		switch (expr)
		{
			case SynIdentifier identifier:
				name = identifier.Name.Item;
				return true;
			default:
				name = null;
				return false;
		}
	}

	public static bool IsSingleIdentifier(this ISynExpr expr)
		=> IsSingleIdentifier(expr, out _);

	public static bool IsRecordLiteral(this ISynExpr expr, [NotNullWhen(true)] out IReadOnlyList<Located<SynRecordField>>? fields)
	{
		switch (expr)
		{
			case SynRecordLiteral recordLiteral:
				fields = recordLiteral.Fields;
				return true;
			default:
				fields = null;
				return false;
		}
	}

	public static bool IsLambda(
		this ISynExpr expr,
		[NotNullWhen(true)] out IReadOnlyList<Located<SynFunctionArgument>>? args,
		out Located<ISynExpr> body
	)
	{
		// Succeeds only for a lambda whose body is exactly one statement, and that statement must
		// be a return. body then holds the returned expression, so a lambda with two statements
		// gives false.
		if (expr is SynLambda lambda
			&& lambda.Body.Statements.Count == 1
			&& StatementExtensions.IsReturn(lambda.Body.Statements[0].Item, out var r))
		{
			args = lambda.Arguments;
			body = r;
			return true;
		}

		args = null;
		body = default;
		return false;
	}

	/// <summary>
	/// Peels off any nested parentheses from the expression.
	/// </summary>
	/// <param name="expr">The expression to peel parentheses from.</param>
	/// <returns>The expression with all parentheses removed.</returns>
	public static ISynExpr PeelParentheses(this ISynExpr expr)
	{
		// Recurses through each layer, so ((x)) becomes x. A node without parentheses comes back
		// as the same instance.
		switch (expr)
		{
			case SynParenthesized info:
				return info.Inner.Item.PeelParentheses();
			default:
				return expr;
		}
	}

	public static bool IsSelection(
		this ISynExpr expr,
		out Located<ISynExpr> source,
		[NotNullWhen(true)] out IReadOnlyList<Located<SynFieldWithAlias>>? fields,
		out Maybe<Located<ISynExpr>> filter,
		[NotNullWhen(true)] out IReadOnlyList<Located<SynFieldWithAlias>>? groupByFields,
		[NotNullWhen(true)] out IReadOnlyList<Located<SynOrderByField>>? orderByFields,
		[NotNullWhen(true)] out IReadOnlyList<Located<ISynExpr>>? expansions
	)
	{
		// Every out parameter is reset before the switch, so the false path leaves them all at
		// null or default.
		source = default;
		fields = null;
		filter = default;
		groupByFields = null;
		orderByFields = null;
		expansions = null;
		switch (expr)
		{
			case SynSelection selection:
				source = selection.Source;
				fields = selection.SelectionFields;
				filter = selection.Filter;
				groupByFields = selection.GroupByFields;
				orderByFields = selection.OrderByFields;
				expansions = selection.Expansions;
				return true;
			default:
				return false;
		}
	}

	public static bool IsDot(this ISynExpr expr, out Located<ISynExpr> container, out Located<string> member)
	{
		// A dot whose member name is absent does not count, so it returns false.
		if (expr is SynDot dot && dot.MemberName.Item.TryGetValue(out var v))
		{
			container = dot.Container;
			// Replace keeps the member name's location while substituting the unwrapped string.
			member = dot.MemberName.Replace(in v);
			return true;
		}

		container = default;
		member = default;
		return false;
	}

	/// <summary>
	/// Lazy iterator that peels parentheses at every level and follows the first shape that
	/// matches. For example, a member call whose container is a parenthesised dot on identifier a
	/// yields a. Other node kinds yield nothing, and a concat of a with a yields a twice.
	/// </summary>
	public static IEnumerable<string> FindLazySourceIdentifiers(this ISynExpr expr)
	{
		expr = expr.PeelParentheses();
		if (expr.IsSingleIdentifier(out var name))
		{
			yield return name;
		}
		else if (expr.IsMemberCall(out var container, out _, out _))
		{
			foreach (var i in container.Item.FindLazySourceIdentifiers())
				yield return i;
		}
		else if (expr.IsDot(out var target, out _))
		{
			foreach (var i in target.Item.FindLazySourceIdentifiers())
				yield return i;
		}
		else if (expr.IsFunctionCall(out _, out var arguments) && arguments.Count > 0)
		{
			// Assume invoking a function will return a lazily-evaluated list
			// Use the first argument as the source of laziness rather than the function expression
			// This should then make some functions (e.g. `join`) smarter because we can assert the
			// function invocation isn't evaluating identifiers immediately due to all its parameters being named.
			// We work with the assumption that the first argument is the new source of laziness.
			foreach (var i in arguments[0].Item.FindLazySourceIdentifiers())
				yield return i;
		}
		else if (expr is SynConcat concat)
		{
			foreach (var operand in concat.Operands)
			{
				foreach (var i in operand.Item.FindLazySourceIdentifiers())
					yield return i;
			}
		}
		else if (expr is WhereFiltering whereFiltering)
		{
			foreach (var i in whereFiltering.Source.Item.FindLazySourceIdentifiers())
				yield return i;
		}
		else if (expr is SynSelection selection)
		{
			foreach (var i in selection.Source.Item.FindLazySourceIdentifiers())
				yield return i;
			// A selection with an Other expression also yields that expression's sources, after
			// those of its main source.
			if (selection.Other.TryGetValue(out var other))
			{
				foreach (var i in other.Item.FindLazySourceIdentifiers())
					yield return i;
			}
		}
	}

	/// <summary>
	/// Renders with a fresh PrintContext, then lays the resulting Doc out at targetWidth, which is
	/// 36 unless given.
	/// </summary>
	public static string PrettyPrint(this ISynExpr expr, int targetWidth = 36)
	{
		var printContext = new PrintContext("");
		var doc = expr.Interpret(PrintInterpreter.Instance, printContext);
		return doc.ToString(targetWidth);
	}

	/// <summary>
	/// True only when FindMemberPathInterpreter yields a value.
	/// </summary>
	public static bool IsMemberPath(this ISynExpr expr, [NotNullWhen(true)] out MemberPath? path)
		=> expr.Interpret(FindMemberPathInterpreter.Instance, Unit.Instance)
			.TryGetValue(out path);

	/// <summary>
	/// Matches a bare SynFunctionCall. An empty argument list still returns true.
	/// </summary>
	public static bool IsFunctionCall(this ISynExpr expr, out Located<ISynExpr> functionExpr, [NotNullWhen(true)] out IReadOnlyList<Located<ISynExpr>>? arguments)
	{
		switch (expr)
		{
			case SynFunctionCall info:
				functionExpr = info.FunctionExpr;
				arguments = info.Arguments;
				return true;
			default:
				functionExpr = default;
				arguments = null;
				return false;
		}
	}

	public static bool IsMemberCall(this ISynExpr expr, out Located<ISynExpr> container, out Located<string> member, [NotNullWhen(true)] out IReadOnlyList<Located<ISynExpr>>? arguments)
	{
		switch (expr)
		{
			case SynMemberCall info:
				container = info.Container;
				member = info.MemberName;
				arguments = info.Arguments;
				return true;
			default:
				container = default;
				member = default;
				arguments = null;
				return false;
		}
	}

	public static Maybe<MemberPath> ToMemberPath(this ISynExpr expr)
		=> expr.IsMemberPath(out var path) ? path.ToSome() : Maybe.None;

	/// <summary>
	/// True only for a bare SynHole, so a parenthesised hole is not matched.
	/// </summary>
	internal static bool IsSingleHoleExpression(this ISynExpr expr)
		=> expr is SynHole;

	public static Maybe<string> ToImplicitName(this ISynExpr expr)
		=> expr.Interpret(ImplicitNameInterpreter.Instance, Unit.Instance).Name;

	public static IReadOnlyCollection<string> AllIdentifiers(this ISynExpr expr)
		=> expr.Interpret(FindIdentifierInterpreter.Instance, Unit.Instance);

	/// <summary>
	/// Unlike PrettyPrint, uses the caller's context and returns the Doc without laying it out.
	/// </summary>
	internal static Doc Print(this ISynExpr expr, PrintContext context)
		=> expr.Interpret(PrintInterpreter.Instance, context);
}
