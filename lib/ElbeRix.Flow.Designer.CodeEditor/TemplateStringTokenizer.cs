using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// Colours the texts of step settings. A template is plain text with expressions in braces
    /// ("Hello {customer.name}"): the text stays plain and each expression is lexed as script. The
    /// other types are one expression as a whole. Names of the workflow's variables, of modules and,
    /// when a context variable is given, of its members are told apart.
    /// </summary>
    public class TemplateStringTokenizer : ITokenizer
    {
        private readonly QuickLexer lexer;
        private readonly HashSet<string> contextMembers;

        public TemplateStringTokenizer(IVariableSpace variableSpace, DesignerVariableUsage source = null,
            IEnvironment<IModule<Symbol>> modules = null, TokenizerType tokenizerType = TokenizerType.Template,
            ComplexVariable contextVariable = null)
        {
            Source = source;
            TokenizerType = tokenizerType;
            ContextVariable = contextVariable;
            lexer = new QuickLexer(variableSpace, modules, LexerType.FlowScript);
            contextMembers = new HashSet<string>(contextVariable?.Members.Keys ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// The variable usage the edited text belongs to, if any.
        /// </summary>
        public DesignerVariableUsage Source { get; }

        public TokenizerType TokenizerType { get; }

        public ComplexVariable ContextVariable { get; }

        public IEnumerable<CodeToken> Tokenize(string text)
        {
            if (TokenizerType != TokenizerType.Template)
                return Lex(text, 0);
            return TokenizeTemplate(text);
        }

        private IEnumerable<CodeToken> TokenizeTemplate(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                int open = text.IndexOf('{', i);
                if (open < 0)
                {
                    yield return new CodeToken(i, text.Length - i, CodeTokenKind.Text);
                    yield break;
                }
                if (open > i)
                    yield return new CodeToken(i, open - i, CodeTokenKind.Text);
                int close = text.IndexOf('}', open + 1);
                int end = close < 0 ? text.Length : close;
                yield return new CodeToken(open, 1, CodeTokenKind.Operator);
                foreach (var token in Lex(text.Substring(open + 1, end - open - 1), open + 1))
                    yield return token;
                if (close < 0)
                    yield break;
                yield return new CodeToken(close, 1, CodeTokenKind.Operator);
                i = close + 1;
            }
        }

        private IEnumerable<CodeToken> Lex(string expression, int offset)
        {
            foreach (var token in lexer.Tokenize(expression))
            {
                var kind = token.Kind == CodeTokenKind.Identifier && contextMembers.Contains(expression.Substring(token.Start, token.Length))
                    ? CodeTokenKind.Variable
                    : token.Kind;
                yield return new CodeToken(token.Start + offset, token.Length, kind);
            }
        }
    }
}
