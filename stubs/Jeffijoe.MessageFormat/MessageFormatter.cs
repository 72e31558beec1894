// Replacement for Jeffijoe.MessageFormat's MessageFormatter (not served here): formats an ICU message
// pattern with named arguments, plural and select.
using System.Collections.Generic;
using System.Text;
using Jeffijoe.MessageFormat.Parsing;

namespace Jeffijoe.MessageFormat
{
    /// <summary>
    /// Formats ICU message patterns such as "{n, plural, one {# file} other {# files}} in {dir}".
    /// </summary>
    public class MessageFormatter
    {
        /// <summary>
        /// Parses <paramref name="pattern"/> and fills its arguments from <paramref name="args"/>.
        /// A malformed pattern throws the parser's exception; an argument missing from
        /// <paramref name="args"/> throws <see cref="VariableNotFoundException"/>.
        /// </summary>
        public static string Format(string pattern, IReadOnlyDictionary<string, object> args)
        {
            var parsed = new PatternParser(new LiteralParser()).Parse(new StringBuilder(pattern ?? string.Empty));
            var result = new StringBuilder();
            parsed.Render(result, args ?? new Dictionary<string, object>(), null);
            return result.ToString();
        }
    }
}
