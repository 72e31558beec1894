/*
 * Whether an autocomplete item replaces existing text or is inserted.
 */
namespace Engine.Scripting2.Typing.Tooling;

public enum AutoCompleteAction
{
    Replace,
    Insert,
}
