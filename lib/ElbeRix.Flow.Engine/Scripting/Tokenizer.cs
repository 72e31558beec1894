using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Compat;

namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// Splits a keyword-delimited FlowScript into tokens that together cover the whole text, and
    /// marks the block delimiters that the target syntax wraps in braces: a THEN that opens a block
    /// is an UpWrap, the END that closes it a DownWrap. THEN and END of a CASE … WHEN … END
    /// expression are not block delimiters and stay plain. Lexing is Flow6Tokenizer's.
    /// </summary>
    public class Tokenizer
    {
        public enum TokenType
        {
            /// <summary>
            /// Any text that is kept as it is.
            /// </summary>
            Plain,
            UpWrap,
            DownWrap
        }

        public class Token
        {
            public int Start { get; set; }
            public int Length { get; set; }
            public TokenType Type { get; set; }
        }

        private enum Context
        {
            CaseExpression,
            Block
        }

        private readonly FlowScriptVersion version;

        /// <param name="version">The syntax the tokens are meant for; only a syntax with braced
        /// blocks (Scripting2 and later) gets wrap tokens.</param>
        public Tokenizer(FlowScriptVersion version)
        {
            this.version = version;
        }

        public IEnumerable<Token> Tokenize(string script)
        {
            script = script ?? string.Empty;
            var tokens = new Flow6Tokenizer().Tokenize(script).ToList();
            var wraps = version >= FlowScriptVersion.Scripting2;
            var contexts = new Stack<Context>();
            var position = 0;

            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];

                // Text the lexer passed over is still handed out, so the tokens always cover the input.
                if (token.Start > position)
                {
                    yield return new Token { Start = position, Length = token.Start - position, Type = TokenType.Plain };
                }

                var type = TokenType.Plain;
                switch (token.Type)
                {
                    case Flow6Tokenizer.TokenType.Case:
                        // Only CASE directly followed by WHEN (whitespace aside) opens an expression.
                        if (tokens.Skip(i + 1).FirstOrDefault(t => t.Type != Flow6Tokenizer.TokenType.Whitespace)?.Type == Flow6Tokenizer.TokenType.When)
                        {
                            contexts.Push(Context.CaseExpression);
                        }
                        break;
                    case Flow6Tokenizer.TokenType.Then:
                        if (contexts.Count == 0 || contexts.Peek() != Context.CaseExpression)
                        {
                            contexts.Push(Context.Block);
                            type = TokenType.UpWrap;
                        }
                        break;
                    case Flow6Tokenizer.TokenType.Else:
                    case Flow6Tokenizer.TokenType.ElseIf:
                        // ELSE / ELSE IF ends the THEN branch before it; the final END closes the statement.
                        if (contexts.Count > 0 && contexts.Peek() == Context.Block)
                        {
                            contexts.Pop();
                        }
                        break;
                    case Flow6Tokenizer.TokenType.End:
                        if (contexts.Count > 0 && contexts.Peek() == Context.CaseExpression)
                        {
                            contexts.Pop();
                        }
                        else
                        {
                            if (contexts.Count > 0)
                            {
                                contexts.Pop();
                            }
                            type = TokenType.DownWrap;
                        }
                        break;
                }

                yield return new Token { Start = token.Start, Length = token.Length, Type = wraps ? type : TokenType.Plain };
                position = token.Start + token.Length;
            }

            if (position < script.Length)
            {
                yield return new Token { Start = position, Length = script.Length - position, Type = TokenType.Plain };
            }
        }
    }
}
