/*
 * Decides whether an expression can be compiled to a SQL lambda by checking, node by node, that
 * the context's translation record has the node's member name (such as "iden", "gt" or "txt") and
 * that each child passes IsTranslatable. IsTranslatable returns true at once for any child that
 * names no row-type member, and otherwise re-enters this singleton, so the two recurse together
 * down the tree.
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
    /// An expression interpreter that produces a bool that is true only
    /// if this expression can be compiled to a SQL lambda.
    /// </summary>
    internal class TranslationCapabilityInterpreter
		: DefaultExpressionInterpreterTopDown<bool, TranslationContext>
	{
		public static TranslationCapabilityInterpreter Instance { get; }
			= new TranslationCapabilityInterpreter();

		/// <summary>
		/// false is the base's default, so any expression kind without an override here is treated
		/// as untranslatable.
		/// </summary>
		private TranslationCapabilityInterpreter()
			: base(false)
		{ }

		public override bool Identifier(TranslationContext context, Located<string> name)
			=> context.TranslationRecord.Member("iden").IsSome;

		public override bool In(TranslationContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
			=> context.TranslationRecord.Member("in").IsSome
			&& value.Item.IsTranslatable(context) && sequence.Item.IsTranslatable(context);

		public override bool NotIn(TranslationContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
			=> context.TranslationRecord.Member("notin").IsSome
			&& value.Item.IsTranslatable(context) && sequence.Item.IsTranslatable(context);

		public override bool Null(TranslationContext context)
			=> context.TranslationRecord.Member("null").IsSome;

		/// <summary>
		/// Only the container is checked; the member name, present or not, does not affect the
		/// result.
		/// </summary>
		public override bool Dot(
			TranslationContext context,
			Located<ISynExpr> container,
			Located<Maybe<string>> member,
			Located<Unit> dotCharacter)
			=> context.TranslationRecord.Member("dot").IsSome
			&& container.Item.IsTranslatable(context);

		/// <summary>
		/// An empty array literal is translatable whenever "arr" exists, since All over no elements
		/// is true.
		/// </summary>
		public override bool ArrayLiteral(
			TranslationContext context,
			IReadOnlyList<Located<ISynExpr>> elements)
			=> context.TranslationRecord.Member("arr").IsSome
			&& elements.All(e => e.Item.IsTranslatable(context));

		public override bool Boolean(TranslationContext context, Located<bool> value)
			=> context.TranslationRecord.Member("bool").IsSome;

		public override bool FunctionCall(
			TranslationContext context,
			Located<ISynExpr> function,
			IReadOnlyList<Located<ISynExpr>> arguments)
		{
			// Callees other than a single identifier are rejected outright. The name is appended
			// as written, so a call to Count looks up "func_Count".
			if (function.Item.IsSingleIdentifier(out var functionName))
			{
				return context.TranslationRecord.Member("func_"+functionName).IsSome
					&& arguments.All(a => a.Item.IsTranslatable(context));
			}

			return false;
		}

		/// <summary>
		/// For `x &gt; 1` with x a row-type member and a record holding "gt" and "iden": "gt" is
		/// found, x re-enters this class and passes through Identifier, and 1 names no member, so
		/// IsTranslatable accepts it without consulting "num"; the result is true. &amp;&amp; stops
		/// at the first failing check.
		/// </summary>
		private static bool BinaryOperator(
			TranslationContext context,
			string memberName,
			Located<ISynExpr> left,
			Located<ISynExpr> right)
			=> context.TranslationRecord.Member(memberName).IsSome
			&& left.Item.IsTranslatable(context) && right.Item.IsTranslatable(context);

		public override bool Or(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
            => BinaryOperator(context, "disj", left, right);

		/// <summary>
		/// A field without a value expression counts as translatable through Otherwise(true); with
		/// no fields, the result rests on "rec" alone.
		/// </summary>
		public override bool RecordLiteral(
			TranslationContext context,
			Maybe<Located<TypeApplication>> type,
			IReadOnlyList<Located<SynRecordField>> fields,
			Lazy<IReadOnlyDictionary<string, int>> positions)
			=> context.TranslationRecord.Member("rec").IsSome
			&& fields.All(f =>
				(f.Item.ValueExpression)
				.Select(e => e.Item.IsTranslatable(context))
				.Otherwise(true)
			);

		/// <summary>
		/// Parentheses need their own "parens" entry in addition to a translatable inner
		/// expression.
		/// </summary>
		public override bool Parenthesized(TranslationContext context, Located<ISynExpr> inner)
            => context.TranslationRecord.Member("parens").IsSome
            && inner.Item.IsTranslatable(context);

		public override bool Number(TranslationContext context, Located<decimal> value)
            => context.TranslationRecord.Member("num").IsSome;

		/// <summary>
		/// Text receives a bare string without a location, unlike the other literal nodes.
		/// </summary>
		public override bool Text(TranslationContext context, string value)
			=> context.TranslationRecord.Member("txt").IsSome;


		public override bool GreaterThan(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "gt", left, right);

		public override bool GreaterThanOrEqual(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "ge", left, right);

		public override bool LessThan(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "lt", left, right);

		public override bool LessThanOrEqual(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "le", left, right);

		public override bool NotEqual(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "neq", left, right);

		public override bool Equal(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "eq", left, right);

		public override bool And(TranslationContext context, Located<ISynExpr> left, Located<ISynExpr> right)
			=> BinaryOperator(context, "conj", left, right);

		public override bool Like(TranslationContext context, Located<ISynExpr> source, Located<ISynExpr> pattern)
			=> BinaryOperator(context, "like", source, pattern);

	}
}
