using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// Keeps label names unique within a workflow.
    /// </summary>
    public class SequenceNameGenerator
    {
        /// <summary>
        /// True when no existing label has the same text; case and outer whitespace are ignored.
        /// </summary>
        public bool IsLabelTextUnique(string text, IList<string> existingTexts)
        {
            var wanted = (text ?? string.Empty).Trim();
            return !existingTexts.Any(t => string.Equals((t ?? string.Empty).Trim(), wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The text itself when it is unique among the existing label texts; otherwise the text with
        /// the first number after it that makes it unique ("Label" gives "Label2", "Label3", ...).
        /// </summary>
        public string CreateNewUniqueLabelText(string text, IEnumerable<string> existingTexts)
        {
            var existing = existingTexts.ToList();
            if (IsLabelTextUnique(text, existing))
                return text;

            var counter = 2;
            while (!IsLabelTextUnique(text + counter, existing))
                counter++;
            return text + counter;
        }
    }
}
