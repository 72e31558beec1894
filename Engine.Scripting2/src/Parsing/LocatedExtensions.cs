/*
 * Wraps any item with its start offset and length in source.
 */
namespace Engine.Scripting2.Parsing;

public static class LocatedExtensions
{
    public static Located<T> Located<T>(this T item, int start, int length) => new(start, length, item);
}
