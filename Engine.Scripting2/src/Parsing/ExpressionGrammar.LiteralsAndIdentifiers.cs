/*
 * Recognises the grammar's leaf expressions: null/true/false keywords in any letter case,
 * backquoted templates with embedded {expressions}, quoted text with C#-style escapes, plain and
 * #-quoted identifiers, parenthesised subexpressions and decimal numbers. Each parser returns None
 * when its construct does not start at the stream head. Otherwise it returns a located value and
 * the stream advanced past the token, in most cases also past trailing trivia. Problems inside a
 * recognised token come back as ParseErrors alongside an Ok result, so the caller keeps going.
 * Identifiers and directly sliced text are interned through ParseOptions, and a fixed table of
 * frequent words bypasses that lookup.
 */
using System.Buffers;
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Parsing;

internal static partial class ExpressionGrammar
{
    /// <summary>
    /// Matches the keyword in any letter case, e.g. NULL or Null, and uses SynNullLiteral.Instance
    /// rather than creating a node.
    /// </summary>
    private static ParseResult<ISynExpr> Null(CharStream stream) =>
        Parse.CaseInsensitiveString("null".AsSpan(), stream) switch {
            (var location, CharStream newStream, _) { HasResult: true } => ParseResult.Ok(
                location.Replace<ISynExpr>(SynNullLiteral.Instance), newStream),
            _ => ParseResult<ISynExpr>.None
        };

    /// <summary>
    /// The boolean node carries its own located value as well as being wrapped in the outer
    /// location.
    /// </summary>
    private static ParseResult<ISynExpr> True(CharStream stream) =>
        Parse.CaseInsensitiveString("true".AsSpan(), stream) switch {
            (var location, CharStream newStream, _) { HasResult: true } => ParseResult.Ok(
                location.Replace<ISynExpr>(new SynBooleanLiteral(location.Replace(true))), newStream),
            _ => ParseResult<ISynExpr>.None
        };

    private static ParseResult<ISynExpr> False(CharStream stream) =>
        Parse.CaseInsensitiveString("false".AsSpan(), stream) switch {
            (var location, CharStream newStream, _) { HasResult: true } => ParseResult.Ok(
                location.Replace<ISynExpr>(new SynBooleanLiteral(location.Replace(false))), newStream),
            _ => ParseResult<ISynExpr>.None
        };

    /// <summary>
    /// Splits a backquoted template into text and expression segments; for `a{x}b` it yields text
    /// "a", expression x, text "b". textSegmentStart marks where the pending literal text began and
    /// is moved past each closing brace.
    /// </summary>
    private static ParseResult<ISynExpr> Template(CharStream stream)
    {
        if (stream.Head != Chars.BackQuote) return ParseResult<ISynExpr>.None;
        var segments = new List<ITemplateSegment>();
        var errors = ImmutableList<ParseError>.Empty;
        var start = stream.Offset;
        // Skipping the opening backquote before recording textSegmentStart keeps the quote out of
        // the first text segment.
        stream = stream.Skip(1);
        var textSegmentStart = stream.Offset;

        // Runs until the closing backquote or end of input; each pass either handles one brace or
        // skips a run of plain text.
        while (stream.Head != Chars.BackQuote && !stream.Eof)
        {
            if (stream.Head == Chars.CurlyBraceOpen)
            {
                // Only non-empty text is flushed, so `{x}{y}` produces two expression segments
                // with no empty text between them.
                if (stream.Offset > textSegmentStart)
                {
                    var segmentContent = stream.ExtractSlice(textSegmentStart, (stream.Offset - textSegmentStart));
                    segments.Add(SynTemplate.CreateTextSegment(segmentContent));
                }
                stream = stream.Skip(1);

                // Trivia after the brace is skipped, then the embedded expression is parsed with a
                // goal that stops at the closing curly brace; its errors are merged into the
                // template's.
                if (GreedyExpression(Parse.SkipTrivia(stream), ParseGoal.EndCurlyBraceGoal) is (var segment, var newStream, var trackedErrors) { HasResult: true })
                {
                    errors = errors.AddOther(trackedErrors);
                    stream = newStream;
                    segments.Add(SynTemplate.CreateExpressionSegment(segment));
                    stream = Parse.SkipTrivia(stream);
                    // The closing brace is consumed, and a new text segment started after it, only
                    // when it is actually present.
                    if (stream.Head == Chars.CurlyBraceClose)
                    {
                        stream = stream.Skip(1);
                        textSegmentStart = stream.Offset;
                    }
                }
            }
            else
            {
                // Plain text is skipped in one run up to the next brace or backquote; it is sliced
                // later from textSegmentStart, not copied here.
                stream = stream.SkipWhile(c => c != Chars.CurlyBraceOpen && c != Chars.BackQuote);
            }
        }

        // Text still pending when the loop stops, at the closing backquote or at end of input,
        // becomes the last segment.
        if (textSegmentStart < stream.Offset)
        {
            var segmentContent = stream.ExtractSlice(textSegmentStart, (stream.Offset - textSegmentStart));
            segments.Add(SynTemplate.CreateTextSegment(segmentContent));
        }

        // The closing backquote is consumed only if present; at end of input the template is still
        // returned as Ok.
        if (stream.Head == Chars.BackQuote)
        {
            stream = Parse.SkipTrivia(stream.Skip(1));
        }

        // The location spans from the opening backquote to the stream position after trailing
        // trivia.
        return ParseResult.Ok(
            new Located<ISynExpr>(start, stream.Offset - start, new SynTemplate(segments)),
            stream,
            errors);
    }

    private static ParseResult<ISynExpr> Text(CharStream stream) =>
        TextLiteral(stream) switch {
            (var location, var s, var er) { HasResult: true } => ParseResult.Ok(location.Replace<ISynExpr>(SynExpr.Text(location)), s, er),
            _ => ParseResult<ISynExpr>.None,
        };

    /// <summary>
    /// Parses either a text'abc' or text"abc" literal, optionally prefixed with @ for verbatim text,
    /// including escape sequences '\u000a' -> $"{(char)0x0a}" (like C# string literals).
    /// </summary>
    /// <returns>A representation of the parsed text.</returns>
    public static ParseResult<string> TextLiteral(CharStream stream)
    {
        // A leading '@' switches off escape processing for whichever quote follows; the returned
        // location starts at the quote, not at the '@'.
        var verbatim = false;
        if (stream.Head == '@')
        {
            verbatim = true;
            stream = stream.Skip(1);
        }

        // Single quotes are tried first, and the double-quote attempt gets the same stream, so '@'
        // applies to both. If neither quote follows, the result is None even though an '@' was
        // seen.
        var result = TextLiteral('\'', verbatim, stream);

        if (!result.HasResult)
        {
            return TextLiteral('\"', verbatim, stream);
        };

        return result;
    }

    /// <summary>
    /// Recognises text in the given quote along three paths: quick shapes for empty and
    /// one-character literals, a slice-only path when no stop character precedes the closing quote,
    /// and a character loop that builds the value and collects errors.
    /// </summary>
    private static ParseResult<string> TextLiteral(char quote, bool verbatim, CharStream stream)
    {
        if (stream.Head == quote)
        {
            // Two adjacent quotes form the empty string, with a token length of 2.
            if (stream.Peek(1) == quote)
            {
                return ParseResult.Ok(new Located<string>(stream.Offset, 2, ""), Parse.SkipTrivia(stream.Skip(2)));
            }
            else if (stream.Peek(2) == quote && stream.Peek(1) != '\\')
            {
                // A one-character literal such as 'a' spans three characters, and its content is
                // the char at offset 1. The backslash test keeps '\'' out of this path, because
                // there the middle char starts an escape.
                var single = stream.AsSpan().Slice(1, 1);
                return ParseResult.Ok(
                    new Located<string>(stream.Offset, 3, stream.Options.Intern(single)),
                    Parse.SkipTrivia(stream.Skip(3)));
            }
            else
            {
                // The stop set depends on both the quote kind and verbatim mode; its contents
                // decide which literals need the character loop.
                var stops = quote == Chars.SingleQuote
                    ? verbatim ? SingleQuoteVerbatimStops : SingleQuoteStops
                    : verbatim ? DoubleQuoteVerbatimStops : DoubleQuoteStops;

                var span = stream.AsSpan();
                var subSpan = span[1..];
                // The search starts after the opening quote. If the first stop character found is
                // the quote itself, the content is sliced directly. For 'abc', stopIndex is 3 and
                // the token length is 3 + 2 = 5, counting both quotes.
                var stopIndex = subSpan.IndexOfAny(stops);

                if (stopIndex >= 0 && subSpan[stopIndex] == quote)
                {
                    // No escapes
                    return ParseResult.Ok(
                        new Located<string>(stream.Offset, (stopIndex + 2),
                            stream.Options.Intern(subSpan[..stopIndex])),
                        Parse.SkipTrivia(stream.Skip(stopIndex + 2)));
                }

                // length is the offset, from the opening quote, of the next character to read, so
                // it starts at 1 and ends on the closing quote. Tracing "a\tb": a→2, backslash→3,
                // t consumed→4, b→5; Peek(5) is the quote, giving a token length of 6.
                int length = 1;
                var builder = new StringBuilder();
                var errors = ImmutableList<ParseError>.Empty;
                // The loop also stops at a line break or end of input, so a literal never spans
                // lines.
                while (stream.Peek(length) != quote && !stream.IsEof(length) && stream.Peek(length) is not '\n' and not '\r')
                {
                    var c = stream.Peek(length);
                    length += 1;
                    // In verbatim mode a backslash is copied like any other character.
                    if (c == '\\' && verbatim == false)
                    {
                        // length already points past the backslash, at the escape letter.
                        switch (stream.Peek(length))
                        {
                            // These four characters escape to themselves.
                            case '/' or '\\' or '"' or '\'':
                                length += 1;
                                builder.Append(stream.Peek(length - 1));
                                break;
                            case 't':
                                length += 1;
                                builder.Append('\t');
                                break;
                            case 'r':
                                length += 1;
                                builder.Append('\r');
                                break;
                            case 'n':
                                length += 1;
                                builder.Append('\n');
                                break;
                            case 'f':
                                length += 1;
                                builder.Append('\f');
                                break;
                            case 'b':
                                length += 1;
                                builder.Append('\b');
                                break;
                            case 'u':
                                length += 1;
                                var chars = stream.SliceAt(stream.Offset + length, 4);
                                // Near end of input fewer than four characters remain. An error is
                                // recorded and nothing more is consumed, so the loop then reads
                                // the leftover characters as plain text.
                                if (chars.Length < 4)
                                {
                                    errors = errors.Add(new(
                                        new Located<string>(stream.Offset + length, 1,
                                            InvalidEscapeSequence)));
                                    break;
                                }
                                // Parsed with NumberStyles.HexNumber and the invariant culture;
                                // for example 0041 gives 'A' (65).
                                if (int.TryParse(chars.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hexNumber))
                                {
                                    builder.Append((char)hexNumber);
                                }
                                else
                                {
                                    errors = errors.Add(new(
                                        new Located<string>(stream.Offset + length, 1,
                                            InvalidEscapeSequence)));
                                }
                                // The four digits are consumed whether or not they parsed, so a
                                // bad sequence does not resurface as literal text.
                                length += 4;
                                break;
                            // For an unknown escape such as \q, only the backslash is consumed.
                            // The error is recorded, and the next pass appends q as ordinary text.
                            case var _:
                                errors = errors.Add(new(
                                    new Located<string>(stream.Offset + length, 1,
                                        InvalidEscapeSequence)));
                                break;
                        }
                    }
                    else
                    {
                        builder.Append(c);
                    }
                }

                // The span includes both quotes (length + 1), even when the closing quote is
                // missing.
                var location = new Located<string>(stream.Offset, length + 1, builder.ToString());
                // Skipping length + 1 steps over the closing quote, or over the line break or end
                // position that ended the loop.
                var newStream = Parse.SkipTrivia(stream.Skip(length + 1));
                // A quote at the final position means the literal closed normally.
                if (stream.Peek(length) == quote)
                {
                    return ParseResult.Ok(location, newStream, errors);
                }

                // For an unterminated literal, the error is placed by stepping back from the
                // resumed position across whitespace. The partial value is still returned as Ok.
                var whiteSpace = newStream.Skip(-1).BacktrackWhile(char.IsWhiteSpace);

                errors = errors.Add(ParseError.AtHead(whiteSpace, "Unfinished string literal."));
                return ParseResult.Ok(location, newStream, errors);
            }
        }

        // Any other head character means no literal of this quote kind starts here.
        return ParseResult<string>.None;
    }

    /// <summary>
    /// Plain identifiers are tried first. Otherwise a '#' introduces an identifier named by any
    /// quoted text, e.g. #'first name', with escapes processed as in ordinary text.
    /// </summary>
    private static ParseResult<ISynExpr> Identifier(CharStream stream)
    {
        if (SymbolSlice(stream) is (var entry, var newStream, _) { HasResult: true })
        {
            // The raw slice becomes a shared string instance before the node is built.
            var identifier = MaterializeSymbol(stream.Options, entry);
            return ParseResult.Ok(identifier.Replace<ISynExpr>(SynExpr.Identifier(identifier)), newStream);
        }

        // The resulting location joins the hash and the text span. A '#' with no text after it
        // still succeeds, as an identifier named "#" plus an error, so parsing continues.
        return Parse.Character(Chars.Hash, stream) switch {
            (var hash, var s, _) { HasResult: true } => TextLiteral(s) switch {
                (var ident, var str, _) { HasResult: true } =>
                    ParseResult.Ok(
                        Located.Union(hash, ident).Replace<ISynExpr>(SynExpr.Identifier(ident)),
                        str),
                _ => ParseResult.Ok(
                    hash.Replace<ISynExpr>(SynExpr.Identifier(hash.Replace("#"))),
                    s,
                    ParseError.AtHead(s, "Arbitrary text identifiers should start with a hash mark followed by a quoted text."))
            },
            _ => ParseResult<ISynExpr>.None
        };
    }

    /// <summary>
    /// Letters, underscore and the dollar sign may open an identifier; digits may only follow, so
    /// 1abc is not an identifier.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool IsValidStartOfIdentifier(char c) => IsLetter(c) || IsUnderscore(c) || IsDollarSign(c);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool IsValidContinuationOfIdentifier(char c) => IsLetter(c) || IsDigit(c) || IsUnderscore(c) || IsDollarSign(c);

    /// <summary>
    /// Null or empty input is rejected. The check covers characters only, so words from the
    /// common-identifier table, such as if, still pass.
    /// </summary>
    public static bool IsValidIdentifier(string? candidate) =>
        !string.IsNullOrEmpty(candidate)
        && IsValidStartOfIdentifier(candidate[0])
        && candidate.Skip(1).All(IsValidContinuationOfIdentifier);

    /// <summary>
    /// Scans the longest run of continuation characters within the stream's current span; length
    /// starts at 1 because the head has already been checked.
    /// </summary>
    internal static ParseResult<SourceTextSlice> SymbolSlice(CharStream stream)
    {
        if (!IsValidStartOfIdentifier(stream.Head))
        {
            return ParseResult<SourceTextSlice>.None;
        }

        var span = stream.AsSpan();
        int length = 1;
        while (length < span.Length && IsValidContinuationOfIdentifier(span[length]))
        { length++; }

        // The stream is advanced past the identifier and any trivia after it.
        return ParseResult.Ok(new Located<SourceTextSlice>(stream.Offset, length, stream.ExtractSlice(length)), Parse.SkipTrivia(stream.Skip(length)));
    }

    /// <summary>
    /// Frequent words resolve to a string literal directly, skipping the intern lookup; anything
    /// else goes through the options' interner, whose result is asserted non-null.
    /// </summary>
    internal static string GetOrCreateSymbol(ParseOptions options, ReadOnlySpan<char> span) =>
        MatchCommonIdentifier(span)
        ?? options.Intern(span)!;

    internal static Located<string> MaterializeSymbol(ParseOptions options, Located<SourceTextSlice> symbol) =>
        symbol.Replace<string>(GetOrCreateSymbol(options, symbol.Item.AsSpan()));

    /// <summary>
    /// Performs the same scan as SymbolSlice but yields the materialised string, keeping its
    /// location and errors.
    /// </summary>
    internal static ParseResult<string> Symbol(CharStream stream)
    {
        if (SymbolSlice(stream) is not { HasResult: true } r)
        {
            return ParseResult<string>.None;
        }
        return ParseResult.Ok(
            MaterializeSymbol(stream.Options, r.Result),
            r.Stream,
            r.Errors);
    }

    /// <summary>
    /// Matching is exact and case-sensitive and switches on length first, so only words of the
    /// right size are compared. For example "Null" misses the table and is interned, while "null"
    /// returns the literal.
    /// </summary>
    private static string? MatchCommonIdentifier(ReadOnlySpan<char> symbol) => symbol.Length switch
    {
        2 when symbol.SequenceEqual("of".AsSpan()) => "of",
        2 when symbol.SequenceEqual("as".AsSpan()) => "as",
        2 when symbol.SequenceEqual("by".AsSpan()) => "by",
        2 when symbol.SequenceEqual("do".AsSpan()) => "do",
        2 when symbol.SequenceEqual("if".AsSpan()) => "if",
        2 when symbol.SequenceEqual("in".AsSpan()) => "in",
        2 when symbol.SequenceEqual("is".AsSpan()) => "is",
        2 when symbol.SequenceEqual("on".AsSpan()) => "on",
        2 when symbol.SequenceEqual("or".AsSpan()) => "or",
        3 when symbol.SequenceEqual("any".AsSpan()) => "any",
        3 when symbol.SequenceEqual("and".AsSpan()) => "and",
        3 when symbol.SequenceEqual("asc".AsSpan()) => "asc",
        3 when symbol.SequenceEqual("end".AsSpan()) => "end",
        3 when symbol.SequenceEqual("for".AsSpan()) => "for",
        3 when symbol.SequenceEqual("has".AsSpan()) => "has",
        3 when symbol.SequenceEqual("let".AsSpan()) => "let",
        3 when symbol.SequenceEqual("map".AsSpan()) => "map",
        3 when symbol.SequenceEqual("mod".AsSpan()) => "mod",
        3 when symbol.SequenceEqual("new".AsSpan()) => "new",
        3 when symbol.SequenceEqual("not".AsSpan()) => "not",
        3 when symbol.SequenceEqual("set".AsSpan()) => "set",
        3 when symbol.SequenceEqual("seq".AsSpan()) => "seq",
        4 when symbol.SequenceEqual("case".AsSpan()) => "case",
        4 when symbol.SequenceEqual("desc".AsSpan()) => "desc",
        4 when symbol.SequenceEqual("else".AsSpan()) => "else",
        4 when symbol.SequenceEqual("from".AsSpan()) => "from",
        4 when symbol.SequenceEqual("join".AsSpan()) => "join",
        4 when symbol.SequenceEqual("left".AsSpan()) => "left",
        4 when symbol.SequenceEqual("like".AsSpan()) => "like",
        4 when symbol.SequenceEqual("null".AsSpan()) => "null",
        4 when symbol.SequenceEqual("open".AsSpan()) => "open",
        4 when symbol.SequenceEqual("self".AsSpan()) => "self",
        4 when symbol.SequenceEqual("text".AsSpan()) => "text",
        4 when symbol.SequenceEqual("then".AsSpan()) => "then",
        4 when symbol.SequenceEqual("true".AsSpan()) => "true",
        4 when symbol.SequenceEqual("type".AsSpan()) => "type",
        4 when symbol.SequenceEqual("when".AsSpan()) => "when",
        4 when symbol.SequenceEqual("with".AsSpan()) => "with",
        5 when symbol.SequenceEqual("break".AsSpan()) => "break",
        5 when symbol.SequenceEqual("error".AsSpan()) => "error",
        5 when symbol.SequenceEqual("false".AsSpan()) => "false",
        5 when symbol.SequenceEqual("given".AsSpan()) => "given",
        5 when symbol.SequenceEqual("group".AsSpan()) => "group",
        5 when symbol.SequenceEqual("inner".AsSpan()) => "inner",
        5 when symbol.SequenceEqual("order".AsSpan()) => "order",
        5 when symbol.SequenceEqual("outer".AsSpan()) => "outer",
        5 when symbol.SequenceEqual("right".AsSpan()) => "right",
        5 when symbol.SequenceEqual("where".AsSpan()) => "where",
        5 when symbol.SequenceEqual("while".AsSpan()) => "while",
        5 when symbol.SequenceEqual("yield".AsSpan()) => "yield",
        6 when symbol.SequenceEqual("assert".AsSpan()) => "assert",
        6 when symbol.SequenceEqual("binary".AsSpan()) => "binary",
        6 when symbol.SequenceEqual("elseif".AsSpan()) => "elseif",
        6 when symbol.SequenceEqual("expand".AsSpan()) => "expand",
        6 when symbol.SequenceEqual("except".AsSpan()) => "except",
        6 when symbol.SequenceEqual("module".AsSpan()) => "module",
        6 when symbol.SequenceEqual("number".AsSpan()) => "number",
        6 when symbol.SequenceEqual("return".AsSpan()) => "return",
        6 when symbol.SequenceEqual("select".AsSpan()) => "select",
        6 when symbol.SequenceEqual("typeof".AsSpan()) => "typeof",
        6 when symbol.SequenceEqual("within".AsSpan()) => "within",
        7 when symbol.SequenceEqual("boolean".AsSpan()) => "boolean",
        7 when symbol.SequenceEqual("default".AsSpan()) => "default",
        7 when symbol.SequenceEqual("private".AsSpan()) => "private",
        8 when symbol.SequenceEqual("continue".AsSpan()) => "continue",
        8 when symbol.SequenceEqual("datetime".AsSpan()) => "datetime",
        8 when symbol.SequenceEqual("distinct".AsSpan()) => "distinct",
        8 when symbol.SequenceEqual("function".AsSpan()) => "function",
        8 when symbol.SequenceEqual("optional".AsSpan()) => "optional",
        8 when symbol.SequenceEqual("nullable".AsSpan()) => "nullable",
        9 when symbol.SequenceEqual("otherwise".AsSpan()) => "otherwise",
        10 when symbol.SequenceEqual("returntype".AsSpan()) => "returntype",
        10 when symbol.SequenceEqual("typeassert".AsSpan()) => "typeassert",
        _ => null
    };

    /// <summary>
    /// Only an opening parenthesis enters this path. The enclosed expression is parsed up to the
    /// closing parenthesis with the outer goal passed along, and the result is wrapped as a
    /// parenthesised node that keeps its location.
    /// </summary>
    private static ParseResult<ISynExpr> Parenthesized(CharStream stream, ParseGoal goal) =>
        stream.Head != Chars.OpenParen
            ? ParseResult<ISynExpr>.None
            : Parse.Enclosed(Chars.OpenParen, ExpressionFunc, ParseGoal.EndParenGoal, stream, goal)
                .SelectLocated(e => SynExpr.Parenthesized(e));

    private static ParseResult<ISynExpr> Number(CharStream stream) =>
        NumberLiteral(stream) switch {
            (var number, var s, var errors) { HasResult: true } => ParseResult.Ok(
                number.Replace<ISynExpr>(SynExpr.Number(number)),
                s, errors),
            _ => ParseResult<ISynExpr>.None
        };

    /// <summary>
    /// Reads digits with an optional fraction. A sign is not part of the literal, and the dot
    /// counts only when a digit follows it: 3.14 has length 4, while 12.x stops after 12 and leaves
    /// the dot for the next parser.
    /// </summary>
    public static ParseResult<decimal> NumberLiteral(CharStream stream)
    {
        if (!IsDigit(stream.Head)) { return ParseResult<decimal>.None; }

        int length = 1;
        while (IsDigit(stream.Peek(length))) { length++; };

        if (IsDot(stream.Peek(length)) && IsDigit(stream.Peek(length + 1)))
        {
            length += 1;
            while (IsDigit(stream.Peek(length))) { length++; };
        }

        var errors = ImmutableArray<ParseError>.Empty;
#pragma warning disable CA1863
        // The exact slice is parsed as a decimal with the invariant culture. A digit string beyond
        // decimal's range, such as thirty nines, fails here.
        if (!decimal.TryParse(stream.Slice(length).ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result))
#pragma warning restore CA1863
        {
            // A failure is reported as an error on the literal's span. The result stays Ok with
            // the 0 that TryParse leaves behind, so the caller can continue.
            errors = ImmutableArray.Create(new ParseError(new Location(stream.Offset, length).Replace("Numeric value cannot be parsed.")));
        }

        return ParseResult.Ok(result.Located(stream.Offset, length),
            Parse.SkipTrivia(stream.Skip(length)),
            errors);
    }
}
