// Replacement for gudusoft.gsqlparser.TCustomSqlStatement: one parsed statement with its tokens and,
// for a query, the fields of its (first) select list.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace gudusoft.gsqlparser
{
    public class TCustomSqlStatement
    {
        private string statementText = string.Empty;
        private int baseOffset;

        internal TCustomSqlStatement(TDbVendor vendor)
        {
            Vendor = vendor;
            SourceTokenList = new TSourceTokenList(new List<TSourceToken>());
        }

        internal TDbVendor Vendor { get; }
        internal bool IsQuery { get; set; }
        internal bool HasTerminator { get; set; }
        internal List<TSourceToken> TableTokens { get; } = new List<TSourceToken>();

        public TLzFieldList Fields { get; } = new TLzFieldList();
        public TSourceTokenList SourceTokenList { get; private set; }

        public string AsText => statementText;

        public string AsPrettyText => SqlFormatter.Format(SourceTokenList.ToList());

        internal void SetTokens(string text, List<TSourceToken> tokens)
        {
            baseOffset = tokens[0].Offset;
            var last = tokens[tokens.Count - 1];
            statementText = text.Substring(baseOffset, last.Offset + last.AsText.Length - baseOffset);
            foreach (var token in tokens) token.Statement = this;
            SourceTokenList = new TSourceTokenList(tokens);
        }

        /// <summary>
        /// Writes the fields back into the statement text, with the alias clauses as they now are,
        /// and parses the result again so tokens and fields match the new text.
        /// </summary>
        public void ReBuildSql()
        {
            if (Fields.Count() == 0) return;

            var sb = new StringBuilder();
            int position = 0;
            foreach (var field in Fields.OrderBy(f => f.StartOffset))
            {
                int start = field.StartOffset - baseOffset;
                sb.Append(statementText, position, start - position);
                sb.Append(field.AsText);
                position = field.EndOffset - baseOffset;
            }
            sb.Append(statementText, position, statementText.Length - position);
            var newText = sb.ToString();

            var reparsed = SqlStatementParser.Run(Vendor, newText);
            if (reparsed.Errors.Count == 0 && reparsed.Statements.Count > 0)
            {
                var statement = reparsed.Statements[0];
                SetTokens(newText, statement.SourceTokenList.ToList());
                Fields.Clear();
                foreach (var field in statement.Fields) Fields.Add(field);
                TableTokens.Clear();
                TableTokens.AddRange(statement.TableTokens);
                IsQuery = statement.IsQuery;
            }
            else
            {
                statementText = newText;
                baseOffset = 0;
            }
        }

        public override string ToString() => AsText;
    }
}
