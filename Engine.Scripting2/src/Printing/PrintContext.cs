/*
 * Recovers comments and blank lines from the original source so a document printer can put them
 * back around nodes. LeadingTrivia walks backward from a node's start to collect the comment block
 * above it. StatementSeparator and InterItemSeparator inspect the gap between two nodes and return
 * one or two line breaks plus any comments found there. Both paths split text on normalized line
 * breaks into comment and blank entries before building Doc values. Instances are immutable, and
 * the first '/' position is computed once per source and carried into the copy that
 * SetIsQueryFilter returns.
 */
using System;
using System.Collections.Generic;

namespace Engine.Scripting2.Printing;

public class PrintContext
{
    /// <summary>
    /// Index of the first '/' in Source, or -1 when there is none or Source is null; a node that
    /// starts at or before it cannot have a comment above it.
    /// </summary>
    private readonly int _firstSlashIndex;

    /// <summary>
    /// Public contexts start outside a query filter.
    /// </summary>
    public PrintContext(string source) : this(source, false, source?.IndexOf('/') ?? -1)
    {
    }

    protected PrintContext(
        string source,
        bool inQueryFilter) : this(source, inQueryFilter, source?.IndexOf('/') ?? -1)
    {
    }

    private PrintContext(
        string source,
        bool inQueryFilter,
        int firstSlashIndex)
    {
        Source = source;
        InQueryFilter = inQueryFilter;
        _firstSlashIndex = firstSlashIndex;
    }

    public bool InQueryFilter { get; }

    /// <summary>
    /// Returns a copy instead of changing this context, and reuses the cached slash index so the
    /// source is not searched again.
    /// </summary>
    public PrintContext SetIsQueryFilter(bool value)
        => new(
            Source,
            value,
            _firstSlashIndex);

    public string Source { get; }

    /// <summary>
    /// Statement separators may keep a comment that trails the previous item on the same line. Item
    /// separators do not, and any such comment is printed on a line of its own instead.
    /// </summary>
    public Doc StatementSeparator(
        int previousEnd,
        int nextStart
    )
        => ComposeSeparator(previousEnd, nextStart, true);

    public Doc InterItemSeparator(
        int previousEnd,
        int nextStart
    )
        => ComposeSeparator(previousEnd, nextStart, false);

    /// <summary>
    /// Returns the comment lines directly above beforeOffset, ending with a line break. It returns
    /// None when the source is empty, the offset is outside 1..Length, or no '/' appears before it.
    /// Example: for the source "// a", a line break, then "x", offset 5 finds start 0, parses "//
    /// a" as one entry and yields Text("// a") followed by Line.
    /// </summary>
    public Maybe<Doc> LeadingTrivia(int beforeOffset)
    {
        if (String.IsNullOrEmpty(Source))
            return Maybe.None;

        if (beforeOffset <= 0 || beforeOffset > Source.Length)
            return Maybe.None;

        if (_firstSlashIndex < 0 || _firstSlashIndex >= beforeOffset) // no comments here
            return Maybe.None;

        if (!TryFindLeadingTriviaStart(beforeOffset, out var triviaStart))
            return Maybe.None;

        // The slice runs from the topmost comment or blank line down to the offset, so blank lines
        // between comments are included.
        var triviaSource = Source
            .Substring(triviaStart, beforeOffset - triviaStart);
        var triviaEntries = ParseTriviaEntries(triviaSource);
        if (triviaEntries.Count == 0)
            return Maybe.None;

        var triviaDoc = RenderLeadingTrivia(triviaEntries);
        return triviaDoc.FlattenedWidth() == 0 ? Maybe.None : triviaDoc;
    }

    /// <summary>
    /// Scans whole lines backward; the first line scanned is the stretch from its line start up to
    /// beforeOffset. Comment lines move startOffset up. Blank lines move it only once a comment has
    /// been seen or a block comment is open. The first line with other content stops the scan.
    /// Returns false when no comment line was found.
    /// </summary>
    private bool TryFindLeadingTriviaStart(
        int beforeOffset,
        out int startOffset
    )
    {
        startOffset = beforeOffset;

        var cursor = beforeOffset;
        var foundTrivia = false;
        var insideBlockComment = false;

        while (cursor > 0)
        {
            var lineEndExclusive = cursor;
            var lineBreakIndex = lineEndExclusive - 1;
            while (lineBreakIndex >= 0
                   && Source[lineBreakIndex] != '\n'
                   && Source[lineBreakIndex] != '\r')
                lineBreakIndex--;
            var lineStart = lineBreakIndex + 1;
            TrimRange(
                Source,
                lineStart,
                lineEndExclusive,
                out var trimmedStart,
                out var trimmedEnd);
            var hasContent = trimmedEnd > trimmedStart;
            
            if (TryExtractComment(
                    Source,
                    lineStart,
                    lineEndExclusive,
                    trimmedStart,
                    trimmedEnd,
                    insideBlockComment))
            {
                foundTrivia = true;
                startOffset = lineStart;
                
                // Handle block comment state
                var hasBlockEnd = ContainsPair(Source, trimmedStart, trimmedEnd, '*', '/');
                var hasBlockStart = ContainsPair(Source, trimmedStart, trimmedEnd, '/', '*');
                
                // If this line has */ and no /*, we're entering a block comment (going backwards)
                if (!insideBlockComment && hasBlockEnd && !hasBlockStart)
                {
                    insideBlockComment = true;
                }
                // If this line has /* and no */, we're exiting a block comment (going backwards)
                if (insideBlockComment && hasBlockStart)
                {
                    insideBlockComment = false;
                }
            }
            else if (hasContent)
            {
                break; //found non-comment content
            }
            else //line is empty
            {
                //only count empty lines that have already been part of trivia
                //otherwise the current expression would incorrectly pick them up
                //up to command separator lines
                if (foundTrivia || insideBlockComment)
                    startOffset = lineStart;
            }

            // Move to previous line and position at line end for next iteration
            cursor = lineStart;

            // Skip over the line break characters
            if (cursor <= 0)
                continue;
            // Only one line break is consumed per pass, so an empty line between two lines is
            // visited as its own empty line on the next pass.
            var ch = Source[cursor - 1];
            cursor--; // Position before the line break
            if (ch == '\n' && cursor > 0 && Source[cursor - 1] == '\r')
                cursor--; // Handle \r\n
            else if (ch == '\r' && cursor > 0 && Source[cursor - 1] == '\n')
                cursor--; // Handle \n\r
        }

        return foundTrivia;
    }

    /// <summary>
    /// Narrows the range past leading and trailing whitespace; an all-whitespace range ends with
    /// trimmedStart equal to trimmedEnd, both at its end.
    /// </summary>
    private static void TrimRange(
        string source,
        int startInclusive,
        int endExclusive,
        out int trimmedStart,
        out int trimmedEnd
    )
    {
        trimmedStart = startInclusive;
        trimmedEnd = endExclusive;

        while (trimmedStart < trimmedEnd && Char.IsWhiteSpace(source[trimmedStart]))
            trimmedStart++;

        while (trimmedEnd > trimmedStart && Char.IsWhiteSpace(source[trimmedEnd - 1]))
            trimmedEnd--;
    }

    /// <summary>
    /// Reports whether first is directly followed by second within [startInclusive, endExclusive);
    /// both characters must lie in the range.
    /// </summary>
    private static bool ContainsPair(
        string source,
        int startInclusive,
        int endExclusive,
        char first,
        char second
    )
    {
        if (endExclusive - startInclusive < 2)
            return false;

        for (var index = startInclusive; index < endExclusive - 1; index++)
        {
            if (source[index] == first && source[index + 1] == second)
                return true;
        }

        return false;
    }

    private static bool IsCommentLine(
        string source,
        int trimmedStart,
        int trimmedEnd,
        bool insideBlockComment
    )
    {
        // If we're inside a block comment, current line is always a comment
        if (insideBlockComment)
            return true;

        if (trimmedStart >= trimmedEnd)
            return false;

        if (source[trimmedStart] == '*')
            return true;

        if (trimmedStart + 1 < trimmedEnd
            && source[trimmedStart] == '/'
            && (source[trimmedStart + 1] == '/' || source[trimmedStart + 1] == '*'))
            return true;

        // Check for block comment end (*/) at the beginning of the line
        if (trimmedStart + 1 < trimmedEnd
            && source[trimmedStart] == '*'
            && source[trimmedStart + 1] == '/')
            return true;

        return false;
    }

    /// <summary>
    /// Besides whole comment lines, a line closing a block comment counts even when text comes
    /// before the closing marker; code followed by a trailing comment does not.
    /// </summary>
    private static bool TryExtractComment(
        string source,
        int lineStart,
        int lineEnd,
        int trimmedStart,
        int trimmedEnd,
        bool insideBlockComment
    )
    {
        // An empty line inside a block comment reports false here, which leaves it to the caller's
        // blank-line branch; that branch still keeps it because the block is open.
        if (IsCommentLine(source, trimmedStart, trimmedEnd, insideBlockComment))
            return trimmedEnd > trimmedStart;

        if (ContainsPair(source, lineStart, lineEnd, '*', '/')
            && !ContainsPair(source, lineStart, lineEnd, '/', '*'))
            return true;

        return false;
    }

    /// <summary>
    /// Joins entries with Line, keeps one blank line for any run of blanks, and ends with Line so
    /// the node starts on a fresh line. Example: "// a", Blank, Blank, "// b" gives Text a, Line,
    /// Line, Text b, Line. Blank followed by "// a" gives Line, Text a, Line.
    /// </summary>
    private static Doc RenderLeadingTrivia(IReadOnlyList<TriviaEntry> entries)
    {
        var content = Doc.Nil();
        var isFirst = true;
        var previousWasBlank = false;

        foreach (var entry in entries)
        {
            if (entry.IsBlank)
            {
                if (previousWasBlank)
                    continue;

                if (!isFirst)
                    content += Doc.Line();

                previousWasBlank = true;
                isFirst = false;
                continue;
            }

            if (!isFirst)
                content += Doc.Line();

            content += Doc.Text(entry.Text);
            previousWasBlank = false;
            isFirst = false;
        }

        if (!isFirst)
            content += Doc.Line();

        return content;
    }

    /// <summary>
    /// Builds the separator for the gap [startOffset, endOffset), and gives a single Line when that
    /// gap is out of range or empty. When the gap has no '/', only line breaks matter. Otherwise
    /// the text up to the first break is checked for a trailing comment, and the remaining lines
    /// become comment and blank entries, each comment followed by Line.
    /// </summary>
    private Doc ComposeSeparator(
        int startOffset,
        int endOffset,
        bool allowInlineLeadingComment
    )
    {
        if (String.IsNullOrEmpty(Source))
            return Doc.Line();

        if (startOffset < 0 || endOffset <= startOffset || endOffset > Source.Length)
            return Doc.Line();

        var length = endOffset - startOffset;
        if (length == 0)
            return Doc.Line();

        // Fast path: no comment markers in the gap
        if (Source.IndexOf('/', startOffset, length) < 0)
        {
            // Without '/' the gap holds no comment. It gives one Line, or two Lines when it spans
            // two or more breaks, so at most one blank line is kept.
            if (!HasAtLeastTwoLineBreaks(Source, startOffset, endOffset))
                return Doc.Line();

            return Doc.Line() + Doc.Line();
        }

        var gap = Source.Substring(startOffset, length);
        if (gap.Length == 0)
            return Doc.Line();

        var normalized = NormalizeLinebreaks(gap);
        // True whenever the gap contains any line break, because every break is now '\r'.
        var hadCrLf = normalized.IndexOf('\r') >= 0;

        var breakCount = 0;
        foreach (var ch in normalized)
        {
            if (ch == '\r')
                breakCount++;
        }

        // firstSegment is the trimmed text that follows the previous item on its own line.
        var firstCr = normalized.IndexOf('\r');
        var firstSegment = (firstCr >= 0
            ? normalized.Substring(0, firstCr)
            : normalized).Trim();

        var inlineComment = string.Empty;
        var hasInlineComment = allowInlineLeadingComment
                               && TryExtractComment(firstSegment, false, out inlineComment);

        var content = Doc.Nil();
        // Example, for a statement separator over " // done", a break, a break, "// next", a
        // break: the output is " // done", Line, Line for the blank line, then "// next" and Line.
        if (hasInlineComment)
        {
            content += Doc.Text(" ") + Doc.Text(inlineComment);
            content += Doc.Line();

            var afterCr = firstCr >= 0 ? firstCr + 1 : normalized.Length;
            var subsequentSource = afterCr < normalized.Length
                ? normalized.Substring(afterCr)
                : string.Empty;
            var trailingEntries = ParseTriviaEntries(subsequentSource);

            // Runs of blank entries collapse to one Line.
            var previousBlank = false;
            foreach (var entry in trailingEntries)
            {
                if (entry.IsBlank)
                {
                    if (!previousBlank)
                    {
                        content += Doc.Line();
                        previousBlank = true;
                    }

                    continue;
                }

                content += Doc.Text(entry.Text);
                content += Doc.Line();
                previousBlank = false;
            }

            return content;
        }

        // Without a trailing comment, the separator opens with a Line that ends the previous
        // item's line.
        content += Doc.Line();

        // When the previous item ends right at a line break, that first break is skipped because
        // the Line above already stands for it. Otherwise the whole gap is parsed, and its first
        // line adds only a comment if it has one.
        var afterCrSource = (hadCrLf
                            && firstSegment.Length == 0
                            && firstCr >= 0
                            && firstCr + 1 <= normalized.Length)
            ? normalized.Substring(firstCr + 1)
            : normalized;

        var entries = ParseTriviaEntries(afterCrSource);
        if (entries.Count == 0)
        {
            // With no entries, two or more breaks keep one blank line.
            if (breakCount >= 2)
                return content + Doc.Line();

            return content;
        }

        // hasContent is true just after a blank Line was emitted and false after a comment, so
        // consecutive blanks add only one Line.
        var hasContent = false;
        foreach (var entry in entries)
        {
            if (entry.IsBlank)
            {
                if (!hasContent)
                {
                    content += Doc.Line();
                    hasContent = true;
                }

                continue;
            }

            content += Doc.Text(entry.Text);
            content += Doc.Line();
            hasContent = false;
        }

        return content;
    }

    /// <summary>
    /// Counts "\r\n" and "\n\r" as one break each, and stops as soon as two are seen. For example,
    /// "\n\r\n" is two breaks and "\r\n" is one.
    /// </summary>
    private static bool HasAtLeastTwoLineBreaks(
        string source,
        int startOffset,
        int endOffset
    )
    {
        var lineBreaks = 0;
        for (var index = startOffset; index < endOffset; index++)
        {
            var ch = source[index];
            if (ch == '\r')
            {
                lineBreaks++;
                if (lineBreaks >= 2)
                    return true;

                if (index + 1 < endOffset && source[index + 1] == '\n')
                    index++;

                continue;
            }

            if (ch != '\n')
                continue;

            lineBreaks++;
            if (lineBreaks >= 2)
                return true;

            if (index + 1 < endOffset && source[index + 1] == '\r')
                index++;
        }

        return false;
    }

    /// <summary>
    /// Splits on normalized breaks. The final piece is the text after the last break and is dropped
    /// when blank; other blank lines become Blank entries. Comment lines are kept trimmed, code
    /// lines with a comment keep only the comment part, and plain code lines are dropped.
    /// </summary>
    private static IReadOnlyList<TriviaEntry> ParseTriviaEntries(string gap)
    {
        if (String.IsNullOrEmpty(gap))
            return Array.Empty<TriviaEntry>();

        var normalized = NormalizeLinebreaks(gap);
        var rawLines = normalized.Split('\r');
        var entries = new List<TriviaEntry>(rawLines.Length);

        // Track whether we're inside a block comment as we process lines
        var insideBlockComment = false;

        for (var index = 0; index < rawLines.Length; index++)
        {
            var line = rawLines[index];
            var isLast = index == rawLines.Length - 1;
            if (isLast && line.Length == 0)
                continue;

            var trimmed = line.Trim();
            if (isLast && trimmed.Length == 0)
                continue;

            if (trimmed.Length == 0)
            {
                entries.Add(TriviaEntry.Blank);
                continue;
            }

            // Use IsCommentLine to check if this is a full comment line
            // Pass insideBlockComment to determine if this line continues a block comment
            if (IsCommentLine(trimmed, insideBlockComment))
            {
                entries.Add(new TriviaEntry(trimmed, false));
                if (trimmed.Contains("/*") && !trimmed.Contains("*/"))
                    insideBlockComment = true;
                if (insideBlockComment && trimmed.Contains("*/"))
                    insideBlockComment = false;
            }
            else if (TryExtractComment(line, insideBlockComment, out var commentText))
            {
                entries.Add(new TriviaEntry(commentText, false));
                if (commentText.Contains("/*") && !commentText.Contains("*/"))
                    insideBlockComment = true;
                if (insideBlockComment && commentText.Contains("*/"))
                    insideBlockComment = false;
            }
        }

        return entries;
    }

    private static bool IsCommentLine(string trimmedLine, bool insideBlockComment)
    {
        // If we're inside a block comment, current line is always a comment
        if (insideBlockComment)
            return true;

        // A line is a comment if it starts with // or /*, or contains */
        // (for multi-line comments where the leading * is part of the comment syntax)
        return trimmedLine.StartsWith("//")
               || trimmedLine.StartsWith("/*")
               || trimmedLine.StartsWith("*")
               || trimmedLine.StartsWith("*/");
    }

    private static bool TryExtractComment(string line, bool insideBlockComment, out string comment)
    {
        var trimmed = line.Trim();

        // Check if this is a full comment line
        if (IsCommentLine(trimmed, insideBlockComment))
        {
            comment = trimmed;
            return comment.Length > 0;
        }

        // Check for inline comment at the end of a non-empty line
        var singleLine = line.IndexOf("//");
        if (singleLine >= 0)
        {
            comment = line.Substring(singleLine).Trim();
            return comment.Length > 0;
        }

        var blockStart = line.IndexOf("/*");
        if (blockStart >= 0)
        {
            comment = line.Substring(blockStart).Trim();
            return comment.Length > 0;
        }

        comment = string.Empty;
        return false;
    }

    /// <summary>
    /// One parsed gap line: either comment text, or a blank-line marker with empty text.
    /// </summary>
    private readonly struct TriviaEntry
    {
        public TriviaEntry(string text, bool isBlank)
        {
            Text = text;
            IsBlank = isBlank;
        }

        public string Text { get; }
        public bool IsBlank { get; }

        public static TriviaEntry Blank => new(string.Empty, true);
    }

    /// <summary>
    /// Turns every line break into a single '\r'. Replacing "\r\n" first matters: "a\r\n\r\nb"
    /// becomes two breaks, whereas replacing "\n\r" first would leave three.
    /// </summary>
    private static string NormalizeLinebreaks(string input)
    {
        if (String.IsNullOrEmpty(input))
            return String.Empty;

        return input
            .Replace("\r\n", "\r")
            .Replace("\n\r", "\r")
            .Replace('\n', '\r');
    }
}
