/*
 * Extension helpers for Located: joining two spans and giving a value an empty span at offset 0.
 */
namespace Engine.Scripting2.Parsing;

public static class Located
{
    /// <summary>
    /// Runs from left's start to right's end and keeps left's item; e.g. (2,3) with (8,4) gives
    /// (2,10).
    /// </summary>
    public static Located<T> Union<T, U>(this Located<T> left, Located<U> right)
    {
        return new Located<T>(left.Start, right.Start + right.Length - left.Start, left.Item);
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Located<T> Nonlocated<T>(this T item)
    {
        return new Located<T>(0, 0, item);
    }
}
