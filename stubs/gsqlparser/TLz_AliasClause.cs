// Replacement for gudusoft.gsqlparser.TLz_AliasClause: the alias of a select-list field.
namespace gudusoft.gsqlparser
{
    public class TLz_AliasClause
    {
        public TLz_AliasClause(TCustomSqlStatement statement)
        {
            Statement = statement;
        }

        public TCustomSqlStatement Statement { get; }

        public TSourceToken _aliastoken;

        /// <summary>Text between the expression and the alias name, such as " AS "; a single space when none was written.</summary>
        internal string Separator { get; set; } = " ";
    }
}
