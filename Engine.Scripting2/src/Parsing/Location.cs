/*
 * A span of start and length with no value attached; End is the exclusive end offset.
 */
namespace Engine.Scripting2.Parsing;

public readonly struct Location(int start, int length)
{
    public readonly int Start = start;
    
    public readonly int Length = length;

    public static Location Empty => new Location(0, 0);
    
    public Located<T> Replace<T>(T item)
    {
        return new Located<T>(Start, Length, item);
    }
    
    public Location Union<T>(Located<T> item)
    {
        // Reuses Located.Union through a Unit item, so the result keeps this start and ends where
        // item ends.
        return Replace(Unit.Instance).Union(item).Location;
    }
    
    public Location Offset(int offset)
    {
        return new Location(Start + offset, Length);
    }

    public int End => Start + Length;
}
