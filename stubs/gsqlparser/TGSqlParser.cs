// Replacement for gudusoft.gsqlparser.TGSqlParser: parses SqlText into SqlStatements (Parse) or lays
// it out into FormattedSqlText (PrettyPrint). Both return 0 on success and the number of syntax
// errors otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace gudusoft.gsqlparser
{
    public class TGSqlParser
    {
        public TGSqlParser(TDbVendor dbVendor)
        {
            DbVendor = dbVendor;
        }

        public TDbVendor DbVendor { get; }

        public TSqlText SqlText { get; } = new TSqlText();
        public TSqlText FormattedSqlText { get; } = new TSqlText();
        public TStatementList SqlStatements { get; } = new TStatementList();
        public List<TSyntaxError> SyntaxErrors { get; } = new List<TSyntaxError>();

        /// <summary>All syntax errors of the last parse, one line each.</summary>
        public string ErrorMessages { get; private set; } = string.Empty;

        /// <summary>Raised for each table name in the statements parsed.</summary>
        public event TOnTableTokenEvent OnTableToken;

        /// <summary>Raised for the token where parsing failed.</summary>
        public event TOnParserTokenErrorEvent OnParserTokenError;

        public int Parse()
        {
            SqlStatements.Clear();
            var result = Run(SqlText.Text);
            foreach (var statement in result.Statements)
            {
                SqlStatements.Add(statement);
                foreach (var table in statement.TableTokens)
                    OnTableToken?.Invoke(this, table, statement);
            }
            for (int i = 0; i < result.ErrorTokens.Count; i++)
                OnParserTokenError?.Invoke(this, result.ErrorTokens[i], result.Errors[i].Hint);
            return result.Errors.Count;
        }

        public int PrettyPrint()
        {
            var result = Run(SqlText.Text);
            if (result.Errors.Count > 0)
            {
                FormattedSqlText.Text = string.Empty;
                return result.Errors.Count;
            }

            var sb = new StringBuilder();
            foreach (var statement in result.Statements)
            {
                if (sb.Length > 0) sb.Append(Environment.NewLine);
                sb.Append(statement.IsQuery || statement.Fields.Count() > 0 || statement.TableTokens.Count > 0
                    ? statement.AsPrettyText
                    : statement.AsText);
                if (statement.HasTerminator) sb.Append(';');
            }
            FormattedSqlText.Text = sb.ToString();
            return 0;
        }

        private SqlStatementParser Run(string text)
        {
            var result = SqlStatementParser.Run(DbVendor, text);
            SyntaxErrors.Clear();
            SyntaxErrors.AddRange(result.Errors);
            ErrorMessages = string.Join(Environment.NewLine, result.Errors.Select(e =>
                $"Syntax error near '{e.Token}' (line {e.XPosition}, column {e.YPosition}): {e.Hint}"));
            return result;
        }
    }
}
