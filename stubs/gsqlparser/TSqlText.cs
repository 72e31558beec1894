// Replacement for gudusoft.gsqlparser's SQL text holder (TGSqlParser.SqlText / FormattedSqlText).
namespace gudusoft.gsqlparser
{
    public class TSqlText
    {
        public string Text { get; set; } = string.Empty;
    }
}
