using System.Linq;

using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Translation
{
	/// <summary>
	/// An extension method on ISynExpr-typed values, providing capabilities
	/// to interpret the expression as a translation lambda.
	/// </summary>
	internal static class SynExprTranslatableExtensions
    {
        /// <summary>
        /// Takes the same row-member shortcut as FindUntranslatables, so both agree that
        /// expressions not touching the row need no translation support.
        /// </summary>
        public static bool IsTranslatable( this ISynExpr expr, TranslationContext context)
        {
            if (
                expr.AllIdentifiers().All(
                    i => context.RowType.Member(i).IsNone
                )
            )
            {
                return true;
            }

            // Only here is the translation record consulted; every nested IsTranslatable call
            // comes back through this method and its shortcut.
            return expr.Interpret(TranslationCapabilityInterpreter.Instance, context);
        }
    }
}
