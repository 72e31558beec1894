namespace ElbeRix.Framework.Search
{
    /// <summary>
    /// One hit of a search: the text around the match, as shown in the find list.
    /// </summary>
    public class SearchMatch
    {
        public SearchMatch(string textMatch)
        {
            TextMatch = textMatch;
        }

        public string TextMatch { get; private set; }
    }
}
