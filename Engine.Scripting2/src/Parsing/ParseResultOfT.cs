namespace Engine.Scripting2.Parsing;

/// <summary>
/// Outcome of one grammar rule: either no result, or a located value, the stream after it and the
/// errors met on the way. A result with errors still counts as a result.
/// </summary>
internal readonly struct ParseResult<T>
{
    private static readonly IReadOnlyCollection<ParseError> NoErrors = Array.Empty<ParseError>();

    private readonly IReadOnlyCollection<ParseError>? _errors;

    internal ParseResult(Located<T> result, CharStream stream, IReadOnlyCollection<ParseError>? errors)
    {
        HasResult = true;
        Result = result;
        Stream = stream;
        _errors = errors;
    }

    public static ParseResult<T> None => default;

    public bool HasResult { get; }

    public Located<T> Result { get; }

    public CharStream Stream { get; }

    public IReadOnlyCollection<ParseError> Errors => _errors ?? NoErrors;

    public bool TryGetValue(out Located<T> result, out CharStream rest)
    {
        result = Result;
        rest = Stream;
        return HasResult;
    }

    public bool TryGetValue(out Located<T> result, out CharStream rest, out IReadOnlyCollection<ParseError> errors)
    {
        result = Result;
        rest = Stream;
        errors = Errors;
        return HasResult;
    }

    public void Deconstruct(out Located<T> result, out CharStream rest, out IReadOnlyCollection<ParseError> errors)
    {
        TryGetValue(out result, out rest, out errors);
    }

    public ParseResult<U> Select<U>(Func<T, U> selector)
        => HasResult ? new ParseResult<U>(Result.Select(selector), Stream, _errors) : default;

    public ParseResult<U> SelectLocated<U>(Func<Located<T>, U> selector)
        => HasResult ? new ParseResult<U>(Result.Replace(selector(Result)), Stream, _errors) : default;

    public ParseResult<U> Replace<U>(U value)
        => HasResult ? new ParseResult<U>(Result.Replace(value), Stream, _errors) : default;

    /// <summary>
    /// Keeps the result only when the predicate holds for its value and the stream after it.
    /// </summary>
    public ParseResult<T> Where(Func<T, CharStream, bool> predicate)
        => HasResult && predicate(Result.Item, Stream) ? this : default;

    public ParseResult<T> AddErrors(IEnumerable<ParseError> errors)
        => HasResult ? new ParseResult<T>(Result, Stream, Errors.Concat(errors).ToList()) : this;

    public static implicit operator ParseResult<T>(ParseResult.NoResult _) => default;
}
