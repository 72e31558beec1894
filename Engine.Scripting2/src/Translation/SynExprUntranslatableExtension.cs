using System.Collections.Generic;
using System.Linq;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Translation
{
	/// <summary>
	/// Extension methods on ISynExpr-typed values, finding the locations
	/// of those parts of the expression that cannot be translated.
	/// </summary>
	internal static class SynExprUntranslatableExtension
    {
        /// <summary>
        /// A bare expression gets a non-located wrapper, so any location taken from the root is not
        /// a real source position.
        /// </summary>
        internal static IEnumerable<Location> FindUntranslatables(
            this ISynExpr expr,
            TranslationContext context
        ) => Located.Nonlocated(expr).FindUntranslatables(context);

		internal static IEnumerable<Location> FindUntranslatables(
			this Located<ISynExpr> expr,
			TranslationContext context
		)
		{
			// An expression that uses no row member is reported as fully translatable without
			// interpretation, since it does not depend on the row; this includes an expression
			// with no identifiers at all.
			if (
				expr.Item.AllIdentifiers().All(
					i => context.RowType.Member(i).IsNone
				)
			)
			{
				return Enumerable.Empty<Location>();
			}

			return expr.Item.Interpret(FindUntranslatablesInterpreter.Instance, context);
		}
    }
}
