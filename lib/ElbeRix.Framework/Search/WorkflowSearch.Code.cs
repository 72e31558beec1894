using System;
using System.Text.RegularExpressions;

namespace ElbeRix.Framework.Search
{
    public static partial class WorkflowSearch
    {
        /// <summary>
        /// Matches a text that may hold variable usages written with a prefix, such as ":id" in
        /// SQL. The text as a whole counts as an assignment target or a usage when the flags say
        /// so and it equals the term; a prefixed whole-word occurrence of the term is a usage; any
        /// occurrence is other text. The match shows the text on one line, its line breaks
        /// replaced by lineSeparator. Case is ignored.
        /// </summary>
        public static bool TryMatchString(string text, SearchCondition searchCond, bool isAssignment, bool isUsage,
            string usagePrefix, string lineSeparator, out SearchMatch matchString)
        {
            matchString = null;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(searchCond?.SearchTerm))
                return false;

            var term = searchCond.SearchTerm;
            bool equalsTerm = string.Equals(text.Trim(), term, StringComparison.CurrentCultureIgnoreCase);
            bool matched =
                (isAssignment && searchCond.Assignments && equalsTerm) ||
                (isUsage && searchCond.Usage && equalsTerm) ||
                (searchCond.Usage && !string.IsNullOrEmpty(usagePrefix) &&
                 Regex.IsMatch(text, Regex.Escape(usagePrefix + term) + @"(?!\w)", RegexOptions.IgnoreCase)) ||
                (searchCond.Other && text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) >= 0);

            if (!matched) return false;

            matchString = new SearchMatch(Regex.Replace(text, @"\r?\n|\r", lineSeparator ?? " "));
            return true;
        }
    }
}
