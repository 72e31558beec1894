using System.Collections.Concurrent;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// How a source is parsed. Lazy parsing keeps block bodies as thunks that are parsed when first
/// needed. Both kinds share one string pool, so equal names and literals are one instance.
/// </summary>
public sealed class ParseOptions
{
    private static readonly ConcurrentDictionary<string, string> Pool = new();

    private ParseOptions(bool isLazy)
    {
        IsLazy = isLazy;
    }

    public static ParseOptions Eager { get; } = new(false);

    public static ParseOptions Lazy { get; } = new(true);

    public bool IsLazy { get; }

    /// <summary>
    /// Block bodies shorter than this are parsed at once even when parsing lazily.
    /// </summary>
    public int MinLazyBodyChars => 200;

    public string Intern(ReadOnlySpan<char> text)
    {
        if (text.IsEmpty)
            return "";
        var s = text.ToString();
        return Pool.GetOrAdd(s, s);
    }
}
