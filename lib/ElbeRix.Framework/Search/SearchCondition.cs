namespace ElbeRix.Framework.Search
{
    /// <summary>
    /// What the user searches for in a workflow: the term, and which kinds of hits count
    /// (assignments to a variable, usages of a variable, other text).
    /// </summary>
    public class SearchCondition
    {
        public SearchCondition(string searchTerm, bool assignments, bool usage, bool other)
        {
            SearchTerm = searchTerm;
            Assignments = assignments;
            Usage = usage;
            Other = other;
        }

        public string SearchTerm { get; private set; }

        public bool Assignments { get; private set; }

        public bool Usage { get; private set; }

        public bool Other { get; private set; }
    }
}
