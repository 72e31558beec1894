using System;

namespace ElbeRix.Framework.Search
{
    /// <summary>
    /// Matches the texts of a workflow against a search condition.
    /// </summary>
    public static partial class WorkflowSearch
    {
        /// <summary>
        /// A plain text counts as "other" text: it matches when the condition asks for other text
        /// and the text holds the term, ignoring case. A null or empty text never matches.
        /// </summary>
        public static bool TryMatchString(string text, SearchCondition searchCond, out SearchMatch matchString)
        {
            matchString = null;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(searchCond?.SearchTerm) || !searchCond.Other)
            {
                return false;
            }

            if (text.IndexOf(searchCond.SearchTerm, StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                return false;
            }

            // The whole text goes on one line in the find list.
            matchString = new SearchMatch(text.Replace('\r', ' ').Replace('\n', ' '));
            return true;
        }
    }
}
