using System.Text.RegularExpressions;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    /// <summary>
    /// Finds the names written in double quotes in SQL text, such as the column aliases of
    /// select "id", name "Name" from t; each match is the name without its quotes.
    /// </summary>
    internal static class QuotedStringFinder
    {
        private static readonly Regex finder = new Regex("(?<=\")[^\"\\s]+(?=\")", RegexOptions.Compiled);

        public static MatchCollection Matches(string commandText)
        {
            return finder.Matches(DatabaseLanguage.WashCommandText(commandText).Text);
        }
    }
}
