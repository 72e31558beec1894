// Part of the gudusoft.gsqlparser replacement: lays a statement out with one clause per line, one
// select-list item per line and keywords in upper case.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace gudusoft.gsqlparser
{
    internal static class SqlFormatter
    {
        private static readonly string[] ClauseWords =
        {
            "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "LIMIT", "OFFSET", "FETCH", "SET", "VALUES", "RETURNING",
            "WINDOW", "UNION", "INTERSECT", "MINUS", "EXCEPT", "SELECT", "CONNECT", "FOR"
        };

        private static readonly string[] JoinWords = { "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "NATURAL", "STRAIGHT_JOIN" };
        private static readonly string[] JoinModifiers = { "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "NATURAL", "OUTER" };

        public static string Format(IList<TSourceToken> allTokens)
        {
            var tokens = allTokens.Where(t => t.Kind != SqlTokenKind.Whitespace).ToList();
            var nl = Environment.NewLine;
            var sb = new StringBuilder();
            int depth = 0;
            bool inSelectList = false, atLineStart = true, betweenOpen = false;
            TSourceToken prev = null, prevPrev = null;

            for (int i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];
                var next = i + 1 < tokens.Count ? tokens[i + 1] : null;

                if (t.Kind == SqlTokenKind.Comment)
                {
                    if (!atLineStart) sb.Append(' ');
                    sb.Append(t.AsText.TrimEnd());
                    bool lineComment = !t.AsText.StartsWith("/*");
                    if (lineComment) sb.Append(nl);
                    atLineStart = lineComment;
                    continue;
                }

                bool breakBefore = false;
                string indent = string.Empty;
                if (depth == 0 && prev != null)
                {
                    if (ClauseWords.Any(t.Is) && !(t.Is("FOR") && !(next?.Is("UPDATE") ?? false)))
                        breakBefore = true;
                    else if (JoinWords.Any(t.Is) && !JoinModifiers.Any(prev.Is) && !(next?.IsSymbol("(") ?? false))
                        breakBefore = true;
                    else if (t.Is("START") && (next?.Is("WITH") ?? false))
                        breakBefore = true;
                    else if ((t.Is("AND") && !betweenOpen) || t.Is("OR"))
                    {
                        breakBefore = true;
                        indent = "   ";
                    }
                }
                if (t.Is("AND") && betweenOpen) betweenOpen = false;
                if (t.Is("BETWEEN")) betweenOpen = true;

                if (breakBefore && !atLineStart)
                {
                    while (sb.Length > 0 && sb[sb.Length - 1] == ' ') sb.Length--;
                    sb.Append(nl);
                    atLineStart = true;
                }
                if (atLineStart) sb.Append(indent);
                else if (NeedsSpace(prevPrev, prev, t)) sb.Append(' ');

                sb.Append(t.AsPrettyText);
                atLineStart = false;

                if (t.IsSymbol("(")) depth++;
                else if (t.IsSymbol(")")) depth--;
                else if (depth == 0 && t.Is("SELECT")) inSelectList = true;
                else if (depth == 0 && (t.Is("FROM") || t.Is("INTO"))) inSelectList = false;
                else if (depth == 0 && inSelectList && t.IsSymbol(","))
                {
                    sb.Append(nl).Append("       ");
                    atLineStart = true;
                }

                prevPrev = prev;
                prev = t;
            }

            return sb.ToString().TrimEnd();
        }

        private static bool NeedsSpace(TSourceToken prevPrev, TSourceToken prev, TSourceToken t)
        {
            if (prev == null) return false;
            if (t.IsSymbol(",") || t.IsSymbol(")") || t.IsSymbol(".") || t.IsSymbol(";")) return false;
            if (prev.IsSymbol("(") || prev.IsSymbol(".")) return false;
            if (t.IsSymbol("(") && (prev.Kind == SqlTokenKind.QuotedIdentifier || (prev.Kind == SqlTokenKind.Identifier && !prev.IsKeyword)))
                return false;
            if ((prev.IsSymbol("-") || prev.IsSymbol("+")) &&
                (prevPrev == null || (prevPrev.Kind == SqlTokenKind.Symbol && !prevPrev.IsSymbol(")")) || prevPrev.IsKeyword))
                return false;
            return true;
        }
    }
}
