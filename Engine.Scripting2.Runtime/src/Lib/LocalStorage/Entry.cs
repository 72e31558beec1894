/*
 * A stored item: its text value and version string, both empty by default.
 */
namespace Engine.Scripting2.Runtime.Lib.LocalStorage;

public class Entry
{
    public string Version { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}
