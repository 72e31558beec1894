/*
 * Adapts a parsed type expression and its type result to IAutoCompleteSource, resolving
 * completions through AutoComplete.GetItems against the type's source.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing.Tooling;

public class TypeAutoCompleteSource : IAutoCompleteSource
{
    public TypeAutoCompleteSource(FlowType type, ExpressionTypeResult result)
    {
        Type = type;
        Result = result;
    }

    public FlowType Type { get; }

    public ExpressionTypeResult Result { get; }

    public IEnumerable<AutoCompleteItem> GetItems(int offset) 
        => AutoComplete.GetItems(Type, Result, Type.Source, offset);
}
