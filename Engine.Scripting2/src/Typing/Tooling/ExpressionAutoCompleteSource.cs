/*
 * Adapts a parsed expression and its type result to IAutoCompleteSource, answering each offset by
 * passing both, with the expression's own source text, to AutoComplete.GetItems.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing.Tooling;

public class ExpressionAutoCompleteSource : IAutoCompleteSource
{
    public ExpressionAutoCompleteSource(FlowExpression expression, ExpressionTypeResult result)
    {
        Expression = expression;
        Result = result;
    }

    public FlowExpression Expression { get; }

    public ExpressionTypeResult Result { get; }

    public IEnumerable<AutoCompleteItem> GetItems(int offset) => AutoComplete.GetItems(Expression, Result, Expression.Source, offset);
}
