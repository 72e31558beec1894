// Replacement for Jeffijoe.MessageFormat's literal parser (not served here): splits a message into text
// and brace literals, honouring ICU apostrophe quoting.
using System.Collections.Generic;
using System.Text;

namespace Jeffijoe.MessageFormat.Parsing
{
    /// <summary>
    /// Apostrophes quote as in ICU: "''" is one apostrophe; an apostrophe before '{', '}' or (in a
    /// plural case) '#' starts quoted text that runs to the next single apostrophe; any other
    /// apostrophe is kept as it is, so "Don't" needs no escaping.
    /// </summary>
    public class LiteralParser
    {
        /// <summary>
        /// Splits <paramref name="source"/> into text, top-level brace literals and, when
        /// <paramref name="inPluralCase"/>, '#' placeholders. <paramref name="offset"/> is the index
        /// of source[0] in the whole pattern, for error positions.
        /// </summary>
        public IReadOnlyList<Segment> Split(string source, bool inPluralCase, int offset = 0)
        {
            var segments = new List<Segment>();
            var text = new StringBuilder();
            int textStart = 0;
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                if (c == '\'')
                {
                    i = ReadApostrophe(source, i, inPluralCase, text);
                    continue;
                }

                if (c == '{')
                {
                    Flush(segments, text, offset + textStart);
                    int close = FindClosingBrace(source, i, offset);
                    segments.Add(new Segment(SegmentKind.Literal, source.Substring(i + 1, close - i - 1), offset + i + 1));
                    i = close + 1;
                    textStart = i;
                    continue;
                }

                if (c == '}')
                    throw new UnbalancedBracesException("A '}' closes no '{'", offset + i);

                if (c == '#' && inPluralCase)
                {
                    Flush(segments, text, offset + textStart);
                    segments.Add(new Segment(SegmentKind.Hash, "#", offset + i));
                    i++;
                    textStart = i;
                    continue;
                }

                text.Append(c);
                i++;
            }

            Flush(segments, text, offset + textStart);
            return segments;
        }

        /// <summary>
        /// Returns the index of the '}' that closes the '{' at <paramref name="open"/>, skipping
        /// quoted text and counting nested braces; throws when there is none.
        /// </summary>
        public int FindClosingBrace(string source, int open, int offset = 0)
        {
            int depth = 0;
            int i = open;
            while (i < source.Length)
            {
                char c = source[i];
                if (c == '\'')
                {
                    i = ReadApostrophe(source, i, true, null);
                    continue;
                }

                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                    if (depth == 0)
                        return i;
                }

                i++;
            }

            throw new UnbalancedBracesException("The '{' is never closed", offset + open);
        }

        /// <summary>
        /// Reads the apostrophe at <paramref name="i"/> with what it quotes, appends the resulting
        /// text to <paramref name="text"/> (when given) and returns the index after it.
        /// </summary>
        private static int ReadApostrophe(string source, int i, bool hashIsSyntax, StringBuilder text)
        {
            if (i + 1 < source.Length && source[i + 1] == '\'')
            {
                text?.Append('\'');
                return i + 2;
            }

            if (i + 1 < source.Length && IsSyntax(source[i + 1], hashIsSyntax))
            {
                // Quoted text runs to the next single apostrophe, or to the end when none follows.
                i++;
                while (i < source.Length)
                {
                    if (source[i] == '\'')
                    {
                        if (i + 1 < source.Length && source[i + 1] == '\'')
                        {
                            text?.Append('\'');
                            i += 2;
                            continue;
                        }

                        return i + 1;
                    }

                    text?.Append(source[i]);
                    i++;
                }

                return i;
            }

            text?.Append('\'');
            return i + 1;
        }

        private static bool IsSyntax(char c, bool hashIsSyntax) => c == '{' || c == '}' || (hashIsSyntax && c == '#');

        private static void Flush(List<Segment> segments, StringBuilder text, int position)
        {
            if (text.Length == 0)
                return;
            segments.Add(new Segment(SegmentKind.Text, text.ToString(), position));
            text.Clear();
        }
    }
}
