/*
 * Walks a Scripting2 expression and lazily yields the source spans that block its SQL translation:
 * a node whose member name (such as "iden", "dot" or "gt") is missing from the context's
 * translation record reports its own span, and the walk then descends into its subexpressions.
 * Most descent goes through FindUntranslatables, which returns nothing for a subtree that names no
 * row-type member, so literal-only parts are not reported. Binary operators use Pinpoint instead,
 * which consults TranslationCapabilityInterpreter first. The methods are deferred iterators, so
 * record lookups run only when the caller enumerates, and again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Translation
{
    /// <summary>
    /// An expression interpreter that produces an IEnumerable of
    /// Locations, of those locations that are occupied by
    /// identifiers (or combinations of identifiers as dot-
    /// expressions) that cannot be translated, given the row type
    /// and translation record of the context.
    /// 
    /// This interpreter must be checked in concert with
    /// TranslationCapabilityInterpreter, since it's possible for
    /// the result of this one to place a non-empty location in an
    /// untranslatable position while the other one concludes that
    /// it is translatable all the same.
    /// </summary>
    internal sealed class FindUntranslatablesInterpreter
		: DefaultExpressionInterpreter<IEnumerable<Location>, TranslationContext>
    {
		public static FindUntranslatablesInterpreter Instance { get; }
			= new FindUntranslatablesInterpreter();

		/// <summary>
		/// The base receives an empty sequence and Concat; Text, for one, is not overridden here
		/// and falls to the base with these.
		/// </summary>
		private FindUntranslatablesInterpreter()
			: base(
				Enumerable.Empty<Location>(),
				((a, b) => a.Concat(b))
			)
		{ }

		/// <summary>
		/// Yields nothing for an operand that the capability interpreter accepts. Example: in
		/// `a.b(x) = 1` with x a row-type member, the left operand is rejected, yet FunctionCall
		/// below yields nothing for a callee that is not a single identifier, so atLeastOne stays
		/// false and the whole `a.b(x)` span is reported instead.
		/// </summary>
		private static IEnumerable<Location> Pinpoint(
			TranslationContext context,
			Located<ISynExpr> expr)
		{
			if (!expr.Item.IsTranslatable(context))
			{
				bool atLeastOne = false;
				foreach (Location l in expr.FindUntranslatables(context))
				{
					yield return l;
					atLeastOne = true;
				}
				if (!atLeastOne)
				{
					yield return expr.Location;
				}
			}
		}



		public override IEnumerable<Location>
		Identifier(TranslationContext context, Located<string> name)
		{
			// Whether this name is in the row type is not rechecked here, so a non-member reached
			// through a record field is reported too.
			if (context.TranslationRecord.Member("iden").IsNone)
			{
				yield return name.Location;
			}
		}

		public override IEnumerable<Location>
		In(
			TranslationContext context,
			Located<ISynExpr> value,
			Located<ISynExpr> sequence)
		{
			if (context.TranslationRecord.Member("in").IsNone)
			{
				// The span runs from the value's start to the sequence's end; both children are
				// still searched after it is reported.
				yield return Located.Union(value, sequence).Location;
			}
			foreach (Location l in value.FindUntranslatables(context)
				.Concat(sequence.FindUntranslatables(context)))
			{
				yield return l;
			}
		}

		public override IEnumerable<Location>
		NotIn(
			TranslationContext context,
			Located<ISynExpr> value,
			Located<ISynExpr> sequence)
		{
			// Same shape as In, keyed on "notin".
			if (context.TranslationRecord.Member("notin").IsNone)
			{
				yield return Located.Union(value, sequence).Location;
			}
			foreach (Location l in value.FindUntranslatables(context)
				.Concat(sequence.FindUntranslatables(context)))
			{
				yield return l;
			}
		}

		/// <summary>
		/// Reports no location whatever the record holds, whereas the capability interpreter
		/// consults "null" for this node.
		/// </summary>
		public override IEnumerable<Location>
		Null(TranslationContext context)
			=> Enumerable.Empty<Location>();

		public override IEnumerable<Location>
		Dot(
			TranslationContext context,
			Located<ISynExpr> container,
			Located<Maybe<string>> member,
			Located<Unit> dotCharacter)
		{
			if (context.TranslationRecord.Member("dot").IsNone)
			{
				// Only the container is searched further, since the member is a plain name rather
				// than an expression.
				yield return Located.Union(container, member).Location;
			}
			foreach (Location l in container.FindUntranslatables(context))
			{
				yield return l;
			}
		}

		public override IEnumerable<Location>
		ArrayLiteral(
			TranslationContext context,
			IReadOnlyList<Located<ISynExpr>> elements)
		{
			if (context.TranslationRecord.Member("arr").IsNone)
			{
				// With no elements there is nothing to union, so Location.Empty is reported; for
				// `[x, y, z]` the span runs from x's start to z's end.
				yield return elements.Any()
					? Located.Union(elements[0], elements[elements.Count - 1]).Location
					: Location.Empty;
			}
			foreach (Location l in elements.SelectMany(
				e => e.FindUntranslatables(context)
			))
			{
				yield return l;
			}
		}

		public override IEnumerable<Location>
		Boolean(
			TranslationContext context,
			Located<bool> value)
		{
			if (context.TranslationRecord.Member("bool").IsNone)
			{
				yield return value.Location;
			}
		}

		public override IEnumerable<Location>
		FunctionCall(
			TranslationContext context,
			Located<ISynExpr> function,
			IReadOnlyList<Located<ISynExpr>> arguments)
		{
			// A callee that is not a single identifier yields no location, and its arguments are
			// not searched.
			if (
				function.Item.IsSingleIdentifier(out string functionName)
			)
			{
				// The name is lowercased, so a call to Count is checked against "func_count".
				if (
					context.TranslationRecord.Member("func_" + functionName.ToLower()).IsNone
				)
				{
					yield return function.Location;
				}
				foreach (Location l
					in arguments.SelectMany(a => a.FindUntranslatables(context)))
				{
					yield return l;
				}
			}
		}

		private static IEnumerable<Location>
		BinaryOperator(
			TranslationContext context,
			string memberName,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
		{
			if (!context.TranslationRecord.Member(memberName).IsSome)
			{
				yield return Located.Union(left, right).Location;
			}
			// Unlike the other nodes, operands go through Pinpoint, so each is judged by the
			// capability interpreter before it is searched.
			foreach (Location l in Pinpoint(context, left).Concat(Pinpoint(context, right)))
			{
				yield return l;
			}
		}




		public override IEnumerable<Location>
		Or(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "disj", left, right);

		public override IEnumerable<Location>
		RecordLiteral(
			TranslationContext context,
			Maybe<Located<TypeApplication>> type,
			IReadOnlyList<Located<SynRecordField>> fields,
			Lazy<IReadOnlyDictionary<string, int>> positions)
		{
			if (context.TranslationRecord.Member("rec").IsNone)
			{
				yield return fields.Any()
					? Located.Union(fields[0], fields[fields.Count - 1]).Location
					: Location.Empty;
			}
			// Field values are interpreted with this instance directly, which bypasses the
			// row-type filter in FindUntranslatables, so literals inside fields can be reported.
			foreach (Location l in
				fields.Choose(f => f.Item.ValueExpression)
				.SelectMany(
					e => e.Item.Interpret(this, context)
				)
			)
			{
				yield return l;
			}
		}

		public override IEnumerable<Location>
		Parenthesized(
			TranslationContext context,
			Located<ISynExpr> inner)
		{
			if (context.TranslationRecord.Member("parens").IsSome)
			{
				foreach (Location l in inner.FindUntranslatables(context))
				{
					yield return l;
				}
			}
			else
			{
				// A missing "parens" reports the inner expression's span and searches nothing
				// inside it.
				yield return inner.Location;
			}
		}

		public override IEnumerable<Location>
		Number(
			TranslationContext context,
			Located<decimal> value)
		{
			// A lone literal names no row-type member, so FindUntranslatables returns before
			// reaching this node; record field values are the path that does reach it.
			if (context.TranslationRecord.Member("num").IsNone)
			{
				yield return value.Location;
			}
		}




		public override IEnumerable<Location>
		GreaterThan(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "gt", left, right);

		public override IEnumerable<Location>
		GreaterThanOrEqual(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "ge", left, right);

		public override IEnumerable<Location>
		LessThan(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "lt", left, right);

		public override IEnumerable<Location>
		LessThanOrEqual(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "le", left, right);

		public override IEnumerable<Location>
		NotEqual(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "neq", left, right);

		public override IEnumerable<Location>
		Equal(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "eq", left, right);

		public override IEnumerable<Location>
		And(
			TranslationContext context,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> BinaryOperator(context, "conj", left, right);

		public override IEnumerable<Location>
		Like(
			TranslationContext context,
			Located<ISynExpr> source,
			Located<ISynExpr> pattern)
			=> BinaryOperator(context, "like", source, pattern);

    }
}
