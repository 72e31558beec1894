namespace Engine.Scripting2.Parsing;

/// <summary>
/// The primitives the grammars are built from. Every primitive that consumes input also skips the
/// trivia (white space and comments) after it, so a stream always stands on a token.
/// </summary>
internal static class Parse
{
    private const string ExpectedItemAfterComma = "Expected an item after ','.";

    /// <summary>
    /// Skips white space, line comments (// ...) and block comments (/* ... */, including doc
    /// comments /** ... */). An unterminated block comment runs to the end of the input.
    /// </summary>
    public static CharStream SkipTrivia(this CharStream stream)
    {
        while (!stream.Eof)
        {
            if (char.IsWhiteSpace(stream.Head))
            {
                stream = stream.SkipWhile(char.IsWhiteSpace);
            }
            else if (stream.Head == '/' && stream.Peek(1) == '/')
            {
                stream = stream.SkipWhile(c => c != '\n' && c != '\r' && c != '\0');
            }
            else if (stream.Head == '/' && stream.Peek(1) == '*')
            {
                var length = 2;
                while (!stream.IsEof(length) && !(stream.Peek(length) == '*' && stream.Peek(length + 1) == '/'))
                    length++;
                stream = stream.Skip(stream.IsEof(length) ? length : length + 2);
            }
            else
            {
                break;
            }
        }

        return stream;
    }

    public static ParseResult<char> Character(char c, CharStream stream)
    {
        if (stream.Eof || stream.Head != c)
            return ParseResult.None;
        return ParseResult.Ok(stream.LocatedHead, SkipTrivia(stream.Skip(1)));
    }

    /// <summary>
    /// Matches the exact characters, e.g. an operator such as "=>".
    /// </summary>
    public static ParseResult<string> Characters(string chars, CharStream stream)
    {
        if (!stream.Slice(chars.Length).SequenceEqual(chars.AsSpan()))
            return ParseResult.None;
        return ParseResult.Ok(new Located<string>(stream.Offset, chars.Length, chars), SkipTrivia(stream.Skip(chars.Length)));
    }

    public static ParseResult<Unit> CaseInsensitiveString(string text, CharStream stream)
        => CaseInsensitiveString(text.AsSpan(), stream);

    /// <summary>
    /// Matches a keyword in any letter case. A keyword ending in a letter or digit must not run on
    /// into a name: "as" does not match the start of "ascending".
    /// </summary>
    public static ParseResult<Unit> CaseInsensitiveString(ReadOnlySpan<char> text, CharStream stream)
    {
        var head = stream.Slice(text.Length);
        if (head.Length != text.Length || !head.Equals(text, StringComparison.OrdinalIgnoreCase))
            return ParseResult.None;

        if (text.Length > 0 && IsWordChar(text[text.Length - 1]) && IsWordChar(stream.Peek(text.Length)))
            return ParseResult.None;

        return ParseResult.Ok(new Located<Unit>(stream.Offset, text.Length, Unit.Instance), SkipTrivia(stream.Skip(text.Length)));
    }

    private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

    /// <summary>
    /// Skips ahead to where the goal is reached, passing over bracketed parts and quoted text
    /// whole, so that a goal character inside them does not stop the recovery.
    /// </summary>
    public static CharStream Recover(CharStream stream, ParseGoal goal)
    {
        var depth = 0;
        while (!stream.Eof)
        {
            if (depth == 0 && goal.IsFinished(stream))
                break;

            var c = stream.Head;
            if (c is '(' or '[' or '{')
            {
                depth++;
            }
            else if (c is ')' or ']' or '}')
            {
                if (depth > 0)
                    depth--;
            }
            else if (c is '"' or '\'')
            {
                var length = 1;
                while (!stream.IsEof(length) && stream.Peek(length) != c && stream.Peek(length) is not '\n' and not '\r')
                    length += stream.Peek(length) == '\\' ? 2 : 1;
                stream = stream.Skip(Math.Min(length + 1, stream.AsSpan().Length));
                continue;
            }

            stream = stream.Skip(1);
        }

        return stream;
    }

    /// <summary>
    /// Reads open, then the inner rule up to the closing character of the close goal, then the
    /// closing character. A missing closing character is reported and skipped to. The result spans
    /// both brackets.
    /// </summary>
    public static ParseResult<T> Enclosed<T>(
        char open,
        Func<CharStream, ParseGoal, ParseResult<T>> inner,
        ParseGoal close,
        CharStream stream,
        ParseGoal goal)
    {
        if (!Character(open, stream).TryGetValue(out var opening, out var afterOpen))
            return ParseResult.None;

        if (!inner(afterOpen, close).TryGetValue(out var item, out var rest, out var errors))
            return ParseResult.None;

        var closing = ClosingOf(open);
        if (!Character(closing, rest).TryGetValue(out var closingLocated, out var afterClose))
        {
            var allErrors = errors.And(ParseError.AtHead(rest, close.Message)).ToList();
            var recovered = Recover(rest, close.Combine(goal));
            if (Character(closing, recovered).TryGetValue(out closingLocated, out afterClose))
                return ParseResult.Ok(opening.Union(closingLocated).Replace(item.Item), afterClose, allErrors);

            return ParseResult.Ok(new Located<T>(opening.Start, Math.Max(recovered.Offset - opening.Start, 1), item.Item), recovered, allErrors);
        }

        return ParseResult.Ok(opening.Union(closingLocated).Replace(item.Item), afterClose, errors);
    }

    private static char ClosingOf(char open) => open switch
    {
        '(' => ')',
        '[' => ']',
        '{' => '}',
        '<' => '>',
        _ => open
    };

    /// <summary>
    /// Reads items separated by commas until no comma follows. A comma with no item after it is an
    /// error unless a trailing separator is allowed. With requireOne, no item at all gives no result;
    /// otherwise the result is an empty list at the head.
    /// </summary>
    public static ParseResult<IReadOnlyList<Located<T>>> CommaSeparated<T>(
        Func<CharStream, ParseGoal, ParseResult<T>> item,
        CharStream stream,
        ParseGoal goal,
        bool allowTrailingSeparator = false,
        bool requireOne = false)
    {
        var items = new List<Located<T>>();
        var errors = new List<ParseError>();
        var itemGoal = goal.Combine(ParseGoal.CommaGoal);
        var start = stream;

        while (!goal.IsFinished(stream) || items.Count > 0)
        {
            if (!item(stream, itemGoal).TryGetValue(out var value, out var rest, out var itemErrors))
            {
                if (items.Count > 0 && !allowTrailingSeparator)
                    errors.Add(ParseError.AtHead(stream, ExpectedItemAfterComma));
                break;
            }

            items.Add(value);
            errors.AddRange(itemErrors);
            stream = rest;

            if (!Character(',', stream).TryGetValue(out _, out var afterComma))
                break;

            stream = afterComma;
            if (goal.IsFinished(stream))
            {
                if (!allowTrailingSeparator)
                    errors.Add(ParseError.AtHead(stream, ExpectedItemAfterComma));
                break;
            }
        }

        if (items.Count == 0)
        {
            if (requireOne)
                return ParseResult.None;
            return ParseResult.Ok(start.LocatedHead.WithLength(0).Replace<IReadOnlyList<Located<T>>>(items), stream, errors);
        }

        return ParseResult.Ok(items[0].Union(items[items.Count - 1]).Replace<IReadOnlyList<Located<T>>>(items), stream, errors);
    }

    /// <summary>
    /// operand (op operand)*, grouped to the left. Reading stops where the goal is reached. An
    /// operator without a right operand is reported and gets the node createError makes; without
    /// createError the operator is left unread.
    /// </summary>
    public static ParseResult<T> LeftAssocBinaryOperator<T>(
        Func<CharStream, ParseGoal, ParseResult<T>> operand,
        Func<CharStream, ParseResult<Combiner<T>>> op,
        Func<CharStream, T>? createError,
        CharStream stream,
        ParseGoal goal)
    {
        if (!operand(stream, goal).TryGetValue(out var left, out var rest, out var leftErrors))
            return ParseResult.None;

        IReadOnlyCollection<ParseError> errors = leftErrors;
        List<ParseError>? collected = null;
        while (!goal.IsFinished(rest) && op(rest).TryGetValue(out var combiner, out var afterOp))
        {
            Located<T> right;
            if (operand(afterOp, goal).TryGetValue(out right, out var afterRight, out var rightErrors))
            {
                collected ??= new List<ParseError>(errors);
                collected.AddRange(rightErrors);
                rest = afterRight;
            }
            else if (createError is not null)
            {
                right = afterOp.LocatedHead.Replace(createError(afterOp));
                collected ??= new List<ParseError>(errors);
                collected.Add(ParseError.AtHead(afterOp, "Expected an expression."));
                rest = afterOp;
            }
            else
            {
                break;
            }

            left = left.Union(right).Replace(combiner.Item(left, right));
        }

        return ParseResult.Ok(left, rest, collected ?? errors);
    }

    /// <summary>
    /// The text of a doc comment (/** ... */) that stands right before the stream, with only white
    /// space between; null when there is none.
    /// </summary>
    public static string? FindPrecedingDocCommentOrNull(CharStream stream)
    {
        var source = stream.AsFullSpan();
        var end = Math.Min(stream.Offset, source.Length);
        while (end > 0 && char.IsWhiteSpace(source[end - 1]))
            end--;

        if (end < 4 || source[end - 1] != '/' || source[end - 2] != '*')
            return null;

        var start = source.Slice(0, end - 2).LastIndexOf("/**".AsSpan());
        if (start < 0)
            return null;

        var text = source.Slice(start + 3, end - 2 - (start + 3));
        // A plain block comment after an earlier doc comment is not that doc comment's end.
        if (text.IndexOf("*/".AsSpan()) >= 0)
            return null;

        return text.ToString().Trim();
    }
}
