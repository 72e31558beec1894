/*
 * Pairs a value with the start offset and length of the source text it came from; Select and
 * Replace swap the value while keeping the span.
 */
namespace Engine.Scripting2.Parsing;

public readonly struct Located<T>(int start, int length, T item)
{
    public readonly int Start = start;
    
    public readonly int Length = length;
    
    public readonly T Item = item;
    
    public Located<TResult> Select<TResult>(Func<T, TResult> selector)
    {
        var result = selector(Item);
        return Replace(result);
    }
    
    public Located<TResult> Replace<TResult>(in TResult result)
    {
        return new Located<TResult>(Start, Length, result);
    }

    public bool Contains(int index)
    {
        // Half-open test, except that an empty span still contains its own start; e.g. (4,0)
        // contains 4.
        return index >= Start && index < Start + Length || Length == 0 && index == Start;
    }

    public Located<T> WithLength(int length)
    {
        return new Located<T>(Start, length, Item);
    }
    
    /// <summary>
    /// Start is clamped to the source length, then the span grows over adjacent whitespace on both
    /// sides; in "x  y  z", (3,1) becomes (1,5).
    /// </summary>
    public Located<T> ExpandToWhiteSpace(string source)
    {
        var start = Math.Min(Start, source.Length);
        var length = Length;
        while (start > 0 && char.IsWhiteSpace(source[start - 1]))
        {
            start--;
            length++;
        }

        while (start + length < source.Length && char.IsWhiteSpace(source[start + length]))
        {
            length++;
        }
        
        return new Located<T>(start, length, Item);
    }

    public Location Location => new Location(Start, Length);
    
    public override string ToString()
    {
        return $"{Item}";
    }
}
