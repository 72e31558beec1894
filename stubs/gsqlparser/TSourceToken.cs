// Replacement for gudusoft.gsqlparser.TSourceToken: one lexical token with its position
// (XPosition = 1-based line, YPosition = 1-based column, Offset = 0-based index in the text).
namespace gudusoft.gsqlparser
{
    public class TSourceToken
    {
        public TSourceToken(TCustomSqlStatement statement)
        {
            Statement = statement;
        }

        internal TSourceToken(SqlTokenKind kind, string text, int offset, int line, int column)
        {
            Kind = kind;
            AsText = text;
            Offset = offset;
            XPosition = line;
            YPosition = column;
            if (kind == SqlTokenKind.Whitespace) DBObjType = TDBObjType.otnone;
            else if (kind == SqlTokenKind.Number || kind == SqlTokenKind.String) DBObjType = TDBObjType.otconst;
        }

        public TCustomSqlStatement Statement { get; internal set; }
        internal SqlTokenKind Kind { get; set; } = SqlTokenKind.Identifier;
        internal int Index { get; set; }
        internal bool IsEnd { get; set; }

        public string AsText { get; set; } = string.Empty;

        /// <summary>Keywords in upper case, anything else as written.</summary>
        public string AsPrettyText => IsKeyword ? AsText.ToUpperInvariant() : AsText;

        public TDBObjType DBObjType { get; set; } = TDBObjType.otnone;
        public int XPosition { get; internal set; }
        public int YPosition { get; internal set; }
        public int Offset { get; internal set; }
        public TSourceToken ParentToken { get; set; }

        /// <summary>For a qualified name, the qualifiers before this part ("ifsapp" in ifsapp.customer_info).</summary>
        public string PrefixText { get; internal set; } = string.Empty;

        internal bool IsKeyword => Kind == SqlTokenKind.Identifier && SqlKeywords.IsKeyword(AsText);
        internal bool IsSignificant => Kind != SqlTokenKind.Whitespace && Kind != SqlTokenKind.Comment;

        internal bool Is(string word)
        {
            return Kind == SqlTokenKind.Identifier && string.Equals(AsText, word, System.StringComparison.OrdinalIgnoreCase);
        }

        internal bool IsSymbol(string symbol)
        {
            return Kind == SqlTokenKind.Symbol && AsText == symbol;
        }

        public override string ToString() => AsText;
    }
}
