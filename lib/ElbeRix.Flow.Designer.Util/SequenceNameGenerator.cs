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
    }
}
