using gudusoft.gsqlparser;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    internal partial class DatabaseCommandSqlUtils
    {
        /// <summary>
        /// Attached to the parser in the constructor. Syntax errors are read from the parser's
        /// SyntaxErrors after Parse, so the token event itself needs no further handling.
        /// </summary>
        private void OnParserTokenError(object sender, TSourceToken token, string errorMessage)
        {
        }
    }
}
