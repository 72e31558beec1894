using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// A syntax error with its place in the source. Some errors also carry a completion suggestion
/// (e.g. the keyword that was expected there) for the editor.
/// </summary>
public readonly struct ParseError
{
    public ParseError(Located<string> message)
        : this(message, Maybe.None)
    {
    }

    public ParseError(Located<string> message, Maybe<Located<Suggestion>> parseSuggestion)
    {
        Message = message;
        ParseSuggestion = parseSuggestion;
    }

    public Located<string> Message { get; }

    public Maybe<Located<Suggestion>> ParseSuggestion { get; }

    public Location Location => Message.Location;

    internal static ParseError AtHead(CharStream stream, string message)
        => new(stream.LocatedHead.Replace(message));

    /// <summary>
    /// The error also suggests the keywords that were expected at the head.
    /// </summary>
    internal static ParseError AtHead(CharStream stream, string message, params string[] suggestedKeywords)
        => new(
            stream.LocatedHead.Replace(message),
            stream.LocatedHead.WithLength(0).Replace(suggestedKeywords.Select(Suggestion.Keyword).Aggregate((a, b) => a.Concat(b))));

    internal static ParseError At(int offset, string message)
        => new(new Located<string>(offset, 1, message));

    /// <summary>
    /// A keyword is suggested only where the user has finished the previous part and moved on:
    /// the previous part has text and trivia stands between it and the head.
    /// </summary>
    internal static bool ShouldGiveParseSuggestion<T>(CharStream stream, Located<T> previous)
        => previous.Length > 0 && stream.Offset > previous.Start + previous.Length;

    public override string ToString() => $"{Message.Item} ({Message.Start})";
}
