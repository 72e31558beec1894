// Part of the gudusoft.gsqlparser replacement: splits SQL text into tokens for one dialect.
using System.Collections.Generic;
using System.Text;

namespace gudusoft.gsqlparser
{
    internal static class SqlLexer
    {
        private static readonly string[] MultiCharSymbols = { "<=>", "<>", "<=", ">=", "!=", "^=", "||", ":=", "=>", "**", "::" };

        /// <summary>Throws SqlParseException for an unterminated string, quoted name or comment.</summary>
        public static List<TSourceToken> Tokenize(string text, TDbVendor vendor)
        {
            var tokens = new List<TSourceToken>();
            char bindPrefix = vendor == TDbVendor.DbVMssql || vendor == TDbVendor.DbVMysql ? '@' : ':';
            int i = 0, line = 1, column = 1;

            while (i < text.Length)
            {
                int start = i;
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';
                SqlTokenKind kind;

                if (char.IsWhiteSpace(c))
                {
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    kind = SqlTokenKind.Whitespace;
                }
                else if ((c == '-' && next == '-') || (c == '#' && vendor == TDbVendor.DbVMysql))
                {
                    while (i < text.Length && text[i] != '\n') i++;
                    kind = SqlTokenKind.Comment;
                }
                else if (c == '/' && next == '*')
                {
                    int end = text.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                    if (end < 0) throw Error("/*", "unterminated comment", start, line, column);
                    i = end + 2;
                    kind = SqlTokenKind.Comment;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && next == '\'' && vendor == TDbVendor.DbVMssql))
                {
                    i = ReadQuoted(text, c == '\'' ? i : i + 1, '\'', start, line, column, "unterminated string");
                    kind = SqlTokenKind.String;
                }
                else if (c == '"' || (c == '`' && vendor == TDbVendor.DbVMysql))
                {
                    i = ReadQuoted(text, i, c, start, line, column, "unterminated quoted name");
                    kind = SqlTokenKind.QuotedIdentifier;
                }
                else if (c == '[' && vendor == TDbVendor.DbVMssql)
                {
                    int end = text.IndexOf(']', i + 1);
                    if (end < 0) throw Error("[", "unterminated quoted name", start, line, column);
                    i = end + 1;
                    kind = SqlTokenKind.QuotedIdentifier;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)))
                {
                    while (i < text.Length && char.IsDigit(text[i])) i++;
                    if (i < text.Length && text[i] == '.' && !(i + 1 < text.Length && text[i + 1] == '.'))
                    {
                        i++;
                        while (i < text.Length && char.IsDigit(text[i])) i++;
                    }
                    if (i < text.Length && (text[i] == 'e' || text[i] == 'E') && i + 1 < text.Length &&
                        (char.IsDigit(text[i + 1]) || ((text[i + 1] == '+' || text[i + 1] == '-') && i + 2 < text.Length && char.IsDigit(text[i + 2]))))
                    {
                        i += 2;
                        while (i < text.Length && char.IsDigit(text[i])) i++;
                    }
                    kind = SqlTokenKind.Number;
                }
                else if (c == bindPrefix && (IsWordChar(next) || next == '$'))
                {
                    i++;
                    if (text[i] == '$') i++;
                    while (i < text.Length && IsWordChar(text[i])) i++;
                    // A "#type" suffix belongs to the variable.
                    if (i + 1 < text.Length && text[i] == '#' && IsWordChar(text[i + 1]))
                    {
                        i++;
                        while (i < text.Length && IsWordChar(text[i])) i++;
                    }
                    kind = SqlTokenKind.BindVariable;
                }
                else if (IsWordStart(c) || (c == '@' && next == '@' && bindPrefix == '@') || (c == '#' && vendor == TDbVendor.DbVMssql && IsWordChar(next)))
                {
                    i++;
                    if (c == '@' || (c == '#' && i < text.Length && text[i] == '#')) i++;
                    while (i < text.Length && (IsWordChar(text[i]) || text[i] == '$' || (text[i] == '#' && vendor != TDbVendor.DbVMysql))) i++;
                    kind = SqlTokenKind.Identifier;
                }
                else
                {
                    i++;
                    foreach (var symbol in MultiCharSymbols)
                    {
                        if (string.CompareOrdinal(text, start, symbol, 0, symbol.Length) == 0)
                        {
                            i = start + symbol.Length;
                            break;
                        }
                    }
                    kind = SqlTokenKind.Symbol;
                }

                var tokenText = text.Substring(start, i - start);
                var token = new TSourceToken(kind, tokenText, start, line, column) { Index = tokens.Count };
                tokens.Add(token);
                foreach (char ch in tokenText)
                {
                    if (ch == '\n') { line++; column = 1; }
                    else column++;
                }
            }

            return tokens;
        }

        private static int ReadQuoted(string text, int i, char quote, int start, int line, int column, string hint)
        {
            char close = quote;
            i++;
            while (true)
            {
                if (i >= text.Length) throw Error(quote.ToString(), hint, start, line, column);
                if (text[i] == close)
                {
                    if (i + 1 < text.Length && text[i + 1] == close) { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
        }

        private static SqlParseException Error(string text, string hint, int offset, int line, int column)
        {
            return new SqlParseException(new TSourceToken(SqlTokenKind.Symbol, text, offset, line, column), hint);
        }

        private static bool IsWordStart(char c) => char.IsLetter(c) || c == '_';

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';
    }
}
