// Replacement for gudusoft.gsqlparser.TLzField: one item of a select list.
namespace gudusoft.gsqlparser
{
    public class TLzField
    {
        internal TLzField(TCustomSqlStatement statement)
        {
            Statement = statement;
        }

        public TCustomSqlStatement Statement { get; }

        /// <summary>The column name without its qualifier for a column reference, "*" for a star,
        /// the alias for an aliased expression, and the expression text otherwise.</summary>
        public string FieldName { get; internal set; } = string.Empty;

        public TLz_AliasClause aliasclause;

        public string FieldAlias => aliasclause?._aliastoken?.AsText ?? string.Empty;

        public TSourceToken StartToken { get; internal set; }
        public TSourceToken EndToken { get; internal set; }

        internal string ExpressionText { get; set; } = string.Empty;
        internal int StartOffset { get; set; }
        internal int EndOffset { get; set; }

        public string AsText => aliasclause?._aliastoken == null
            ? ExpressionText
            : ExpressionText + aliasclause.Separator + aliasclause._aliastoken.AsText;

        public override string ToString() => AsText;
    }
}
