// Replacement for Jeffijoe.MessageFormat's pattern parser (not served here): reads each brace literal as
// a simple argument, a plural or a select, down through the cases' own messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Jeffijoe.MessageFormat.Parsing
{
    public class PatternParser
    {
        private readonly LiteralParser literalParser;

        /// <summary>
        /// This takes the concrete LiteralParser, where the library's constructor takes its
        /// ILiteralParser interface.
        /// </summary>
        public PatternParser(LiteralParser literalParser)
        {
            this.literalParser = literalParser ?? throw new ArgumentNullException(nameof(literalParser));
        }

        /// <summary>
        /// Parses a whole message; throws <see cref="UnbalancedBracesException"/> or
        /// <see cref="MalformedLiteralException"/> when it is not a valid pattern.
        /// </summary>
        public Pattern Parse(StringBuilder source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // This returns a Pattern that renders itself, with every plural and select case parsed
            // up front. The library's Parse instead returns its formatter request collection, and
            // its formatters parse the case messages when formatting.
            return Parse(source.ToString(), false, 0);
        }

        private Pattern Parse(string source, bool inPluralCase, int offset)
        {
            var parts = new List<PatternPart>();
            foreach (var segment in literalParser.Split(source, inPluralCase, offset))
            {
                switch (segment.Kind)
                {
                    case SegmentKind.Text:
                        parts.Add(new TextPart(segment.Content));
                        break;
                    case SegmentKind.Hash:
                        parts.Add(new HashPart());
                        break;
                    default:
                        parts.Add(ParseArgument(segment.Content, segment.Position, inPluralCase));
                        break;
                }
            }

            return new Pattern(parts);
        }

        /// <summary>
        /// Reads "name", "name, plural, [offset:N] key {message} ..." or "name, select, key {message} ...".
        /// </summary>
        private PatternPart ParseArgument(string literal, int position, bool inPluralCase)
        {
            int firstComma = literal.IndexOf(',');
            string name = (firstComma < 0 ? literal : literal.Substring(0, firstComma)).Trim();
            if (!IsValidName(name))
                throw new MalformedLiteralException("'" + name + "' is no valid argument name", position);
            if (firstComma < 0)
                return new ArgumentPart(name);

            int secondComma = literal.IndexOf(',', firstComma + 1);
            string type = (secondComma < 0
                    ? literal.Substring(firstComma + 1)
                    : literal.Substring(firstComma + 1, secondComma - firstComma - 1))
                .Trim().ToLowerInvariant();
            string style = secondComma < 0 ? string.Empty : literal.Substring(secondComma + 1);
            int stylePosition = position + (secondComma < 0 ? literal.Length : secondComma + 1);

            switch (type)
            {
                case "plural":
                {
                    var cases = ParseCases(style, stylePosition, true, out var pluralOffset);
                    return new PluralPart(name, pluralOffset, cases);
                }
                case "select":
                {
                    var cases = ParseCases(style, stylePosition, inPluralCase, out var selectOffset);
                    if (selectOffset != 0)
                        throw new MalformedLiteralException("A select takes no offset", stylePosition);
                    return new SelectPart(name, cases);
                }
                default:
                    // An unknown type fails here with MalformedLiteralException, where the library
                    // looks the type up in its formatter library and throws
                    // FormatterNotFoundException.
                    throw new MalformedLiteralException("'" + type + "' is no known argument type (plural, select)", position);
            }
        }

        /// <summary>
        /// Reads the "key {message}" pairs of a plural or select, and an optional leading "offset:N".
        /// </summary>
        private IReadOnlyList<KeyValuePair<string, Pattern>> ParseCases(string style, int position, bool casesInPlural, out decimal offset)
        {
            offset = 0;
            var cases = new List<KeyValuePair<string, Pattern>>();
            int i = 0;
            while (true)
            {
                while (i < style.Length && char.IsWhiteSpace(style[i]))
                    i++;
                if (i >= style.Length)
                    break;

                int keyStart = i;
                while (i < style.Length && !char.IsWhiteSpace(style[i]) && style[i] != '{' && style[i] != '}')
                    i++;
                string key = style.Substring(keyStart, i - keyStart);
                if (key.Length == 0)
                    throw new MalformedLiteralException("A case has no key", position + keyStart);

                if (key.StartsWith("offset:", StringComparison.Ordinal))
                {
                    if (cases.Count > 0 || !decimal.TryParse(key.Substring("offset:".Length), NumberStyles.Number, CultureInfo.InvariantCulture, out offset))
                        throw new MalformedLiteralException("'" + key + "' is no valid offset", position + keyStart);
                    continue;
                }

                while (i < style.Length && char.IsWhiteSpace(style[i]))
                    i++;
                if (i >= style.Length || style[i] != '{')
                    throw new MalformedLiteralException("The case '" + key + "' has no {message}", position + keyStart);

                int close = literalParser.FindClosingBrace(style, i, position);
                var body = Parse(style.Substring(i + 1, close - i - 1), casesInPlural, position + i + 1);
                cases.Add(new KeyValuePair<string, Pattern>(key, body));
                i = close + 1;
            }

            if (cases.Count == 0)
                throw new MalformedLiteralException("A plural or select needs at least one case", position);
            return cases;
        }

        private static bool IsValidName(string name)
        {
            if (name.Length == 0)
                return false;
            foreach (char c in name)
            {
                if (char.IsWhiteSpace(c) || c == '{' || c == '}' || c == '\'' || c == '#')
                    return false;
            }

            return true;
        }
    }
}
