using System.Collections.Concurrent;
using Engine.Scripting2.Parsing.Goals;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// Where a rule should stop: a rule reads on until its goal is reached, and recovery after an
/// error skips ahead to it. The end of the input finishes every goal.
/// </summary>
internal abstract class ParseGoal
{
    private static readonly ConcurrentDictionary<(ParseGoal, ParseGoal), ParseGoal> Combinations = new();

    public abstract string Message { get; }

    /// <summary>
    /// Whether a combination with this goal may be kept and handed out again.
    /// </summary>
    internal virtual bool CanCacheCombinations => false;

    protected abstract bool IsReached(CharStream stream);

    public bool IsFinished(CharStream stream) => stream.Eof || IsReached(stream);

    /// <summary>
    /// A goal reached when either this or the other goal is; its message is the other goal's.
    /// </summary>
    public ParseGoal Combine(ParseGoal other)
    {
        if (CanCacheCombinations && other.CanCacheCombinations)
            return Combinations.GetOrAdd((this, other), key => new CompositeGoal(key.Item1, key.Item2));
        return new CompositeGoal(this, other);
    }

    public static ParseGoal Eof { get; } = new LambdaGoal(s => s.Eof, "Expected the end of the input.", true);

    public static ParseGoal StatmentGoal { get; } = new LambdaGoal(s => s.Head is ';' or '}', "Expected ';'.", true);

    public static ParseGoal EndCurlyBraceGoal { get; } = new CharacterGoal('}');

    public static ParseGoal StartCurlyBraceGoal { get; } = new CharacterGoal('{');

    public static ParseGoal EndParenGoal { get; } = new CharacterGoal(')');

    public static ParseGoal EndSquareBracketGoal { get; } = new CharacterGoal(']');

    public static ParseGoal EqualGoal { get; } = new CharacterGoal('=');

    public static ParseGoal CommaGoal { get; } = new CharacterGoal(',');

    public static ParseGoal BiggerThanGoal { get; } = new CharacterGoal('>');

    public static ParseGoal CommaOrCloseBrace { get; } = new LambdaGoal(s => s.Head is ',' or '}', "Expected ',' or '}'.", true);

    public static ParseGoal BlockStart { get; } = new LambdaGoal(s => s.Head is '{' or ':', "Expected '{' or ':'.", true);

    public static ParseGoal Keyword(string keyword)
        => new LambdaGoal(s => Parse.CaseInsensitiveString(keyword, s).HasResult, $"Expected '{keyword}'.", true);

    public static ParseGoal Keywords(params string[] keywords)
        => new LambdaGoal(
            s => keywords.Any(k => Parse.CaseInsensitiveString(k, s).HasResult),
            "Expected " + string.Join(" or ", keywords.Select(k => $"'{k}'")) + ".",
            true);
}
