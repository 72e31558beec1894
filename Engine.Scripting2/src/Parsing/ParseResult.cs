namespace Engine.Scripting2.Parsing;

internal static class ParseResult
{
    /// <summary>
    /// Converts to an empty <see cref="ParseResult{T}"/> of any type.
    /// </summary>
    public readonly struct NoResult;

    public static NoResult None => default;

    public static ParseResult<T> Ok<T>(this Located<T> result, CharStream rest)
        => new(result, rest, null);

    public static ParseResult<T> Ok<T>(this Located<T> result, CharStream rest, IReadOnlyCollection<ParseError>? errors)
        => new(result, rest, errors);

    public static ParseResult<T> Ok<T>(this Located<T> result, CharStream rest, ParseError error)
        => new(result, rest, [error]);
}
