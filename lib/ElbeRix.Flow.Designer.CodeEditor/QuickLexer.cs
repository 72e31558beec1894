/*
 * Scans the text once from left to right and cuts it into tokens by the first character of each
 * run: white space, line comments, quoted strings, numbers, words and single-character operators.
 * Words go through Classify, which checks the fixed keyword set first, then the variable space,
 * then the module environment. Every branch consumes at least one character, so the tokens follow
 * each other with no gaps and cover the whole text, and an empty text gives none.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// A fast lexer for script text: keywords, numbers, quoted strings, comments, operators,
    /// and identifiers, which are told apart as workflow variables, modules or other names.
    /// </summary>
    public class QuickLexer : ITokenizer
    {
        /// <summary>
        /// Matched case-sensitively, so "Let" or "IF" is not a keyword and goes on to the variable
        /// and module checks.
        /// </summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.Ordinal)
        {
            "let", "in", "if", "then", "else", "and", "or", "not", "true", "false", "null",
            "case", "when", "end", "return", "function", "for", "each", "do", "where", "select"
        };

        private readonly IVariableSpace variableSpace;
        private readonly IEnvironment<IModule<Symbol>> modules;

        public QuickLexer(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, LexerType lexerType)
        {
            this.variableSpace = variableSpace;
            this.modules = modules;
            LexerType = lexerType;
        }

        public LexerType LexerType { get; }

        /// <summary>
        /// Runs lazily as an iterator: the text is not read until the result is enumerated.
        /// </summary>
        public IEnumerable<CodeToken> Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                char c = text[i];
                CodeTokenKind kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    kind = CodeTokenKind.Text;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i < text.Length && text[i] != '\n') i++;
                    kind = CodeTokenKind.Comment;
                }
                else if (c == '"' || c == '\'')
                {
                    // Skips the opening quote. A backslash skips the next character too, so in
                    // 'a\'b' the escaped quote does not end the string. An unclosed string runs to
                    // the end of the text, and Math.Min keeps i from passing it.
                    i++;
                    while (i < text.Length && text[i] != c)
                        i += text[i] == '\\' && i + 1 < text.Length ? 2 : 1;
                    i = Math.Min(i + 1, text.Length);
                    kind = CodeTokenKind.String;
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    // Dots are taken along with digits, so "1.5" and also "1.2.3" each form one
                    // Number token.
                    kind = CodeTokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    kind = Classify(text.Substring(start, i - start));
                }
                else
                {
                    i++;
                    // Each remaining character is its own operator token, so "==" gives two
                    // tokens.
                    kind = CodeTokenKind.Operator;
                }
                yield return new CodeToken(start, i - start, kind);
            }
        }

        private CodeTokenKind Classify(string word)
        {
            if (Keywords.Contains(word))
                return CodeTokenKind.Keyword;
            if (variableSpace != null && variableSpace.ContainsVariable(word))
                return CodeTokenKind.Variable;
            if (modules != null && modules.Get(word).IsSome)
                return CodeTokenKind.Module;
            return CodeTokenKind.Identifier;
        }
    }
}
