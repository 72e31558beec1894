// Replacement for ScintillaNET.Lexing: colours the keywords of the chosen SQL language.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace ScintillaNET
{
    public class Lexing
    {
        private static readonly string[] SqlKeywords =
        {
            "select", "from", "where", "and", "or", "not", "in", "is", "null", "like", "between", "join", "inner", "left",
            "right", "full", "outer", "cross", "on", "group", "by", "order", "having", "union", "all", "distinct", "as",
            "insert", "into", "values", "update", "set", "delete", "case", "when", "then", "else", "end", "exists",
            "with", "asc", "desc", "limit", "offset", "top", "begin", "declare", "exec", "execute", "if", "while",
            "return", "commit", "rollback", "create", "alter", "drop", "table", "view", "procedure", "function"
        };

        private static readonly Dictionary<string, string[]> ExtraKeywords = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "plsql", new[] { "minus", "connect", "prior", "start", "loop", "exception", "raise", "elsif", "package", "body", "cursor", "open", "fetch", "close", "rownum", "dual" } },
            { "mssql", new[] { "nolock", "apply", "output", "raiserror", "try", "catch", "print", "go" } },
            { "sql", new[] { "regexp", "straight_join", "ignore", "replace", "duplicate", "key" } }
        };

        private readonly Scintilla owner;

        internal Lexing(Scintilla owner)
        {
            this.owner = owner;
        }

        public string Lexer { get; set; }

        /// <summary>The style numbers of the lexer's kinds of text, by name (those of Scintilla's C++ lexer).</summary>
        public Dictionary<string, int> StyleNameMap { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "DEFAULT", 0 }, { "COMMENT", 1 }, { "COMMENTLINE", 2 }, { "COMMENTDOC", 3 }, { "NUMBER", 4 }, { "WORD", 5 },
            { "STRING", 6 }, { "CHARACTER", 7 }, { "UUID", 8 }, { "PREPROCESSOR", 9 }, { "OPERATOR", 10 },
            { "IDENTIFIER", 11 }, { "STRINGEOL", 12 }, { "VERBATIM", 13 }, { "REGEX", 14 }, { "COMMENTLINEDOC", 15 },
            { "WORD2", 16 }, { "BRACELIGHT", StylesCommon.BraceLight }, { "BRACEBAD", StylesCommon.BraceBad }
        };

        private readonly Dictionary<int, string[]> keywordSets = new Dictionary<int, string[]>();
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>Sets keyword list number <paramref name="set"/> (space separated).</summary>
        public void SetKeywords(int set, string keywords)
        {
            keywordSets[set] = (keywords ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string[] GetKeywords(int set) => keywordSets.TryGetValue(set, out var words) ? words : new string[0];

        public void SetProperty(string name, string value)
        {
            properties[name] = value;
        }

        public string GetProperty(string name) => properties.TryGetValue(name, out var value) ? value : string.Empty;

        public Color KeywordColor { get; set; } = Color.Blue;

        /// <summary>
        /// Only a fixed SQL word list is coloured here, plus the extra words for the lexer name,
        /// all in KeywordColor. The keyword sets from SetKeywords, the properties and StyleNameMap
        /// are stored but never used. Scintilla's lexer instead colours the words it is given and
        /// also styles comments, strings and numbers.
        /// </summary>
        public void Colorize()
        {
            if (string.IsNullOrEmpty(Lexer)) return;
            var words = new List<string>(SqlKeywords);
            if (ExtraKeywords.TryGetValue(Lexer, out var extra)) words.AddRange(extra);
            var keywordFinder = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
            var text = owner.Text;
            owner.WithoutSelectionEvents(() =>
            {
                owner.SelectAll();
                owner.SelectionColor = owner.ForeColor;
                foreach (Match match in keywordFinder.Matches(text))
                {
                    owner.Select(match.Index, match.Length);
                    owner.SelectionColor = KeywordColor;
                }
            });
        }
    }
}
