using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal static class ConstantFolder
{
    /// <summary>
    /// Folds the whole expression when none of its identifiers is bound; otherwise recurses into
    /// the children so bound-free subtrees still fold.
    /// </summary>
    public static async ValueTask<ISynExpr> ConstantFold(
        ISynExpr expr, EvalInterpreter eval, EvalContext context, IComplexContents boundContent)
    {
        // Technically this could be less restrictive by checking if variables are bound at evaluation time,
        // but that's a complex optimisation we don't currently need
        if (AllFree(expr, boundContent))
        {
            // The expression is evaluated here, so any side effects it has occur at fold time.
            var maybeExpr = await ToExpr(await expr.Interpret(eval, context));
            // Maybe returns None when the value is not constant - e.g. dates
            return maybeExpr.Otherwise(expr);
        }

        return await expr.MapChildren(async e => e.Replace(await ConstantFold(e.Item, eval, context, boundContent)));
    }

    private static ValueTask<Maybe<ISynExpr>> ToExpr(Value value) =>
        value.Accept(ValueToExpressionVisitor.Instance);

    // Not super efficient, but fine for now
    private static bool AllFree(ISynExpr c, IComplexContents boundContent) =>
        c.AllIdentifiers().All(i => boundContent.Member(i).IsNone);
}
