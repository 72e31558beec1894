/*
 * Matches search terms against designer text. Localized text is checked one string at a time.
 * Scripts are searched case-insensitively, and a short excerpt around the first hit is returned.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.Search
{
    public static class DesignerWorkflowSearch
    {
        public static bool TryMatchString(DesignerLocalizedString text, SearchCondition searchCond, out SearchMatch matchString)
        {
            return TryMatchString(text, searchCond, false, out matchString);
        }

        /// <summary>
        /// Returns the first of the strings that matches. A null text, or no match at all, gives
        /// false with a null match.
        /// </summary>
        public static bool TryMatchString(DesignerLocalizedString designerLocalizedString, SearchCondition searchCond, bool assignment, out SearchMatch matchString)
        {
            if (designerLocalizedString == null)
            {
                matchString = null;
                return false;
            }
            foreach (var ls in designerLocalizedString.Strings)
            {
                SearchMatch m;

                if (WorkflowSearch.TryMatchString(ls.Text, searchCond, assignment, false, out m))
                {
                    matchString = m;
                    return true;
                }
            }


            matchString = null;
            return false;
        }

        public static bool TryMatchScript(string script, SearchCondition searchCond, out SearchMatch searchMatch)
        {
            script = script?.Replace('\n', ' ');  // replace newline characters so that the context shows on one line in the tree node.

            if (!string.IsNullOrEmpty(script) && script.IndexOf(searchCond.SearchTerm, StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                int pos = script.IndexOf(searchCond.SearchTerm, StringComparison.CurrentCultureIgnoreCase);

                // The excerpt keeps up to 15 characters on either side of the term, with "..."
                // marking a cut. For a 3-character term at index 40 in a 100-character script, the
                // excerpt spans 25 to 58, with ellipses on both ends.
                int context = 15;
                int start = Math.Max(0, pos - context);
                int end = Math.Min(script.Length, pos + searchCond.SearchTerm.Length + context);

                var str = script.Substring(start, end - start);

                if (start > 0)
                {
                    str = "..." + str;
                }
                if (end < script.Length)
                {
                    str += "...";
                }

                var beforeTerm = script.Substring(0, pos);

                // The word containing the hit runs from the space before it to the space after it,
                // and only spaces act as separators. In "x = myVar + 1", a search for "Var" gives
                // nameStart 4 and nameEnd 9, so the word is "myVar".
                int nameStart = beforeTerm.LastIndexOf(' ') + 1;

                int spaceAfter = script.Substring(pos + searchCond.SearchTerm.Length).IndexOf(' ');
                int nameEnd = spaceAfter < 0 ? script.Length : spaceAfter + pos + searchCond.SearchTerm.Length;

                string scriptName = script.Substring(nameStart, nameEnd - nameStart);

                // A word that is a valid variable name and not a reserved keyword counts as a
                // usage. The condition's Usage and Other flags decide which kinds are reported, so
                // a hit of a kind that is not enabled returns false.
                bool isUsage = WorkflowVariable.IsValidName(scriptName) && !FlowScriptExpression.IsReservedKeyword(scriptName);

                if ((isUsage && searchCond.Usage) || (!isUsage && searchCond.Other))
                {
                    searchMatch = new SearchMatch(str);
                    return true;
                }
            }
            searchMatch = null;
            return false;
        }
    }
}
