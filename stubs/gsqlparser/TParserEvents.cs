// Replacement for gudusoft.gsqlparser's parser events: a table name found while parsing, and a
// token where parsing failed.
namespace gudusoft.gsqlparser
{
    public delegate void TOnTableTokenEvent(object sender, TSourceToken token, TCustomSqlStatement psqlstatement);

    public delegate void TOnParserTokenErrorEvent(object sender, TSourceToken token, string errorMessage);
}
