// Replacement for Jeffijoe.MessageFormat (not served here): a parsed message, rendered with arguments.
using System.Collections.Generic;
using System.Text;

namespace Jeffijoe.MessageFormat.Parsing
{
    public sealed class Pattern
    {
        internal Pattern(IReadOnlyList<PatternPart> parts)
        {
            Parts = parts;
        }

        internal IReadOnlyList<PatternPart> Parts { get; }

        /// <summary>
        /// Appends the message to <paramref name="output"/>; <paramref name="hash"/> is the text a '#'
        /// stands for (the number of the plural case being rendered), null outside plurals.
        /// </summary>
        internal void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash)
        {
            foreach (var part in Parts)
                part.Render(output, args, hash);
        }
    }
}
