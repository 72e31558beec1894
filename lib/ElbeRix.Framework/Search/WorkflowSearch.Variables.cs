namespace ElbeRix.Framework.Search
{
    public static partial class WorkflowSearch
    {
        /// <summary>
        /// Matches a text that names a variable: as a whole it counts as an assignment target
        /// when isAssignment is set, else as other text.
        /// </summary>
        public static bool TryMatchString(string text, SearchCondition searchCond, bool isAssignment, out SearchMatch matchString)
        {
            return TryMatchString(text, searchCond, isAssignment, false, out matchString);
        }

        /// <summary>
        /// Matches a text that names a variable: as a whole it counts as an assignment target or a
        /// usage as the flags say, and any occurrence of the term as other text.
        /// </summary>
        public static bool TryMatchString(string text, SearchCondition searchCond, bool isAssignment, bool isUsage, out SearchMatch matchString)
        {
            return TryMatchString(text, searchCond, isAssignment, isUsage, null, " ", out matchString);
        }
    }
}
