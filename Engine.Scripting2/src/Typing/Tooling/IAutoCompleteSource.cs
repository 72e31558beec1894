/*
 * Supplies autocomplete items for a given offset.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing.Tooling;

public interface IAutoCompleteSource
{
    IEnumerable<AutoCompleteItem> GetItems(int offset);
}
