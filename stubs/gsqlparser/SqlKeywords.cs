// Part of the gudusoft.gsqlparser replacement: reserved words and the words that start statements.
using System;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    internal static class SqlKeywords
    {
        /// <summary>Words that can be neither a bare alias nor the start of an operand.</summary>
        private static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "GROUP", "ORDER", "BY", "HAVING", "UNION", "INTERSECT", "MINUS", "EXCEPT",
            "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "NATURAL", "ON", "USING", "INTO", "VALUES",
            "SET", "AND", "OR", "NOT", "AS", "IS", "IN", "LIKE", "BETWEEN", "CASE", "WHEN", "THEN", "ELSE", "END",
            "DISTINCT", "ALL", "LIMIT", "OFFSET", "FETCH", "CONNECT", "START", "FOR", "WITH", "INSERT", "UPDATE",
            "DELETE", "APPLY", "RETURNING", "WINDOW", "ASC", "DESC", "UNIQUE", "TOP", "ESCAPE", "ANY", "SOME",
            "COLLATE", "DEFAULT", "MERGE", "CREATE", "DROP", "ALTER", "BEGIN", "DECLARE", "STRAIGHT_JOIN"
        };

        /// <summary>Further words printed in upper case by the pretty printer.</summary>
        private static readonly HashSet<string> Other = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NULL", "EXISTS", "PRIOR", "OVER", "PARTITION", "ROWS", "ROW", "ONLY", "FIRST", "NEXT", "NULLS", "LAST",
            "RECURSIVE", "CAST", "SIBLINGS", "NOCYCLE", "WITHIN", "KEEP", "TABLE"
        };

        /// <summary>Statements the parser does not take apart; it only checks their brackets.</summary>
        private static readonly HashSet<string> OtherStatements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "BEGIN", "DECLARE", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "CALL", "SET", "IF", "WHILE", "COMMIT",
            "ROLLBACK", "GRANT", "REVOKE", "TRUNCATE", "MERGE", "USE", "PRINT", "RETURN", "RAISERROR", "THROW",
            "SAVEPOINT", "LOCK", "UNLOCK", "SHOW", "DESCRIBE", "EXPLAIN", "REPLACE", "END", "ELSE", "GO", "OPEN",
            "CLOSE", "DEALLOCATE", "WAITFOR", "COMMENT", "ANALYZE", "DO", "HANDLER", "LOAD", "RENAME", "NULL", "PREPARE"
        };

        public static bool IsReserved(string word) => Reserved.Contains(word);

        public static bool IsKeyword(string word) => Reserved.Contains(word) || Other.Contains(word);

        public static bool IsOtherStatement(string word) => OtherStatements.Contains(word);

        public static bool StartsStatement(TSourceToken token)
        {
            if (token.Kind != SqlTokenKind.Identifier) return false;
            return token.Is("SELECT") || token.Is("INSERT") || token.Is("UPDATE") || token.Is("DELETE") || token.Is("WITH")
                   || IsOtherStatement(token.AsText);
        }
    }
}
