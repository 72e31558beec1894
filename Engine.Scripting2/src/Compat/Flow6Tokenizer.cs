/*
 * Splits a script or query expression into a lazily produced stream of tokens, each recording its
 * kind plus a start offset and length into the original string. Tokenize walks a TextParser over
 * the input and, on each pass, first reports any run of whitespace. It then tests the next
 * characters in a fixed priority order: line comments, quoted strings, numbers, WHERE, the
 * optional word keywords, single arithmetic and equals signs, the operator table, identifiers and
 * finally single punctuation characters. PeekForOperatorOrNull is the shared matcher for keywords
 * and operators, and the ScanUntil helpers measure comments, strings, numbers and identifiers
 * without moving the parser. Each branch builds its token from the current position before
 * advancing, and Extract turns a token back into text using the same expression string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Engine.Scripting2.Compat;

/// <summary>
/// The tokenizer keeps no per-call state, because every call to Tokenize creates its own
/// TextParser. One instance can therefore serve many expressions, and each enumeration of a
/// returned sequence starts again from the beginning of the text.
/// </summary>
[ExcludeFromCodeCoverage]
// <summary>
// Transforms the characters in a string expression into an enumerable sequence
// of <see cref="Token"/>s.
// </summary>
public class Flow6Tokenizer
{
    /// <summary>
    /// Operators tried by the general operator branch of Tokenize. Entries starting with a letter
    /// are words and match only on a word boundary (see PeekForOperatorOrNull). The two-character
    /// comparisons are listed ahead of the single characters they begin with.
    /// </summary>
    static string[] operators = new[] {"<=", ">=", "<", ">", "+", "-", "*", "/", "!=", "=", "&", "AND","OR","NOT","IN","MOD","LIKE" };

    /// <summary>
    /// Marks a token type as an alpha keyword, optionally with a set of aliases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AlphaKeywordTokenAttribute : Attribute
    {
        public AlphaKeywordTokenAttribute(params string[] names)
        {
            
        }
    }

    /// <summary>
    /// Defines the kinds of token that the tokenizer can recognize
    /// in a string expression.
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// Given to any single character that no other rule recognizes, such as '#' or '@'; such a
        /// token is always one character long.
        /// </summary>
        Unknown,
        /// <summary>
        /// Whitespace is reported as its own token rather than dropped, so the spans of consecutive
        /// tokens follow one another through the text.
        /// </summary>
        Whitespace,
        /// <summary>
        /// Identifiers: a letter, underscore or dollar sign followed by letters, digits,
        /// underscores or dollar signs, produced only when no keyword or word operator matched
        /// first.
        /// </summary>
        Symbol,
        Equals,
        OpeningParanthesis,
        ClosingParanthesis,
        StringLiteral,
        /// <summary>
        /// Used when a quote has no closing partner before the end of the text. The token runs from
        /// the quote to the end of the expression, and tokenizing stops after it.
        /// </summary>
        UnfinishedStringLiteral,
        NumberLiteral,
        LessThan,
        GreaterThan,
        BinaryOperator,
        UnaryOperator,
        Minus,
        Plus,
        Times,
        ThinArrow,
        OpeningBrace,
        ClosingBrace,
        OpeningCurlyBrace,
        ClosingCurlyBrace,
        Colon,
        Semicolon,
        QuestionMark,
        Comma,
        Dot,
        Pipe,
        [AlphaKeywordToken]
        Like,
        [AlphaKeywordToken]
        Where,
        [AlphaKeywordToken]
        Except,
        [AlphaKeywordToken]
        Distinct,
        [AlphaKeywordToken]
        Select,
        [AlphaKeywordToken]
        From,
        [AlphaKeywordToken]
        With,
        [AlphaKeywordToken]
        Case,
        [AlphaKeywordToken]
        When,
        [AlphaKeywordToken]
        Then,
        [AlphaKeywordToken]
        Else,
        [AlphaKeywordToken]
        Table,
        [AlphaKeywordToken]
        Let,
        [AlphaKeywordToken]
        Set,
        [AlphaKeywordToken]
        Type,
        [AlphaKeywordToken]
        If,
        [AlphaKeywordToken]
        ElseIf,
        [AlphaKeywordToken]
        End,
        [AlphaKeywordToken]
        Return,
        [AlphaKeywordToken]
        Break,
        [AlphaKeywordToken]
        Continue,
        [AlphaKeywordToken]
        Error,
        [AlphaKeywordToken]
        Call,
        [AlphaKeywordToken]
        For,
        [AlphaKeywordToken]
        Of,
        [AlphaKeywordToken]
        Do,
        [AlphaKeywordToken]
        Done,
        [AlphaKeywordToken("=>")]
        Lambda,
        [AlphaKeywordToken("FUNCTION", "FUN")]
        Function,
        [AlphaKeywordToken]
        As,
        [AlphaKeywordToken]
        Map,
        [AlphaKeywordToken]
        Order,
        [AlphaKeywordToken]
        By,
        [AlphaKeywordToken("ASC")]
        Ascending,
        [AlphaKeywordToken("DESC")]
        Descending,
        /// <summary>
        /// A '//' comment up to, but not including, the next carriage return or line feed.
        /// </summary>
        InLineComment
    }

    /// <summary>
    /// A token defines a start position, length and type.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Zero-based offset of the token's first character in the tokenized expression, taken from
        /// the parser position before the parser moves past the token.
        /// </summary>
        public int Start { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// Exclusive end offset. A token at Start 4 with Length 5 ends at 9, which is the offset of
        /// the next token's first character.
        /// </summary>
        public int End
        {
            get { return Start + Length; }
        }
        public TokenType Type { get; set; }

        /// <summary>
        /// True when Type equals any of the given types, found by a linear scan; an empty argument
        /// list yields false.
        /// </summary>
        public bool TypeIsAny(params TokenType[] types)
        {
            return types.Contains(Type);
        }

        /// <summary>
        /// Renders the kind and span rather than the token's text, which needs Extract; a Where
        /// token at offset 4 of length 5 prints as "Where (4, 5)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1}, {2})", Type, Start, Length);
        }
    }

    /// <summary>
    /// Tokenizes the string expression into a sequence of tokens.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IEnumerable<Token> Tokenize(string expression)
    {
        // Keyword recognition is on by default. Pass false to the overload below to lex most word
        // keywords as plain symbols.
        return Tokenize(expression, true);
    }

    /// <summary>
    /// Tokenizes the string expression into a sequence of tokens.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <param name="recognizeAlphaKeywords">if set to <c>true</c> [recognize alpha keywords].</param>
    /// <returns></returns>
    public IEnumerable<Token> Tokenize(string expression, bool recognizeAlphaKeywords)
    {
        // The method is an iterator, so this parser is only created when enumeration starts, and
        // the text is consumed one token per step of the enumerator.
        var parser = new TextParser(expression);
        int length;
        string lexeme;

        while (!parser.EndOfText)
        {
            // MovePastWhitespace advances the parser and returns how many characters it skipped,
            // which is why the token starts at the new position minus that count. For example,
            // skipping three spaces from offset 5 leaves Position 8 and gives Start 5, Length 3.
            var ws = parser.MovePastWhitespace();
            if (ws > 0)
            {
                yield return new Token { Type = TokenType.Whitespace, Start = parser.Position - ws, Length = ws };
            }

            // Trailing whitespace can reach the end of the text, and every branch below peeks at
            // the current character, so the loop stops here instead of falling through.
            if (parser.EndOfText) break;

            lexeme = "";

            // Comments are tested first so that a '//' sequence is never split into two '/'
            // division operators by the operator table further down.
            if (parser.PeekFor("//", false))
            {
                // The length is measured before the parser moves, so Start is the offset of the
                // first slash; advancing by that length then leaves the parser on the line break
                // or at the end of the text.
                length = ScanUntilInLineCommentEnd(parser);
                yield return new Token { Type = TokenType.InLineComment, Start = parser.Position, Length = length };
                parser.MoveAhead(length);
            }
            else if (parser.Peek() == '\'' || parser.Peek() == '"')
            {
                // Either quote character opens a literal, and only the same character closes it,
                // so a single quote inside double quotes stays part of the literal. A length of -1
                // means the text ended before the closing quote.
                length = ScanUntilStringLiteralEnd(parser);
                if (length == -1)
                {
                    // The rest of the expression, from the opening quote onward, becomes one
                    // token, and the loop ends so that no token follows it.
                    yield return new Token { Type = TokenType.UnfinishedStringLiteral, Start = parser.Position, Length = expression.Length - parser.Position };
                    break;
                }

                // The length includes both quotes. For 'ab' the scan stops on the closing quote at
                // offset 3 and returns 4.
                yield return new Token { Type = TokenType.StringLiteral, Start = parser.Position, Length = length };
                parser.MoveAhead(length);
            }
            else if (char.IsNumber(parser.Peek()))
            {
                // Numbers are unsigned here, because a leading minus is lexed separately as Minus.
                // The scan continues over digits and dots, so "12.5 " yields a single token of
                // length 4.
                length = ScanUntilNumericLiteralEnd(parser);
                yield return new Token { Type = TokenType.NumberLiteral, Start = parser.Position, Length = length };
                parser.MoveAhead(length);
            }
            else
            {
                //if they use where as a variable name, it will stuff up. The comparisons below will find the alpha
                //keyword ahead of the whole identifier
                if (null != (lexeme = PeekForOperatorOrNull(parser, "WHERE")))
                {
                    // WHERE is matched whether or not recognizeAlphaKeywords is set, so it stays a
                    // keyword in both overloads. The boundary check still applies, so WHEREVER
                    // remains a symbol.
                    yield return new Token { Type = TokenType.Where, Start = parser.Position, Length = lexeme.Length };
                    parser.MoveAhead(lexeme.Length);
                }
                else
                {

                    // The remaining keywords are tried in this fixed order, and the first match
                    // wins. ASC is tried before AS, and ELSEIF before ELSE. DO comes before DONE,
                    // but the boundary check rejects DO inside DONE because the next character 'N'
                    // is a letter, so DONE is still reached.
                    if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "DISTINCT"))))
                    {
                        // Every keyword branch builds the token from the current position before
                        // calling MoveAhead; swapping those two steps would shift Start to the end
                        // of the keyword.
                        yield return new Token { Type = TokenType.Distinct, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    } 
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "SELECT"))))
                    {
                        yield return new Token { Type = TokenType.Select, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "FROM"))))
                    {
                        yield return new Token { Type = TokenType.From, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "TYPE"))))
                    {
                        yield return new Token { Type = TokenType.Type, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "ORDER"))))
                    {
                        yield return new Token { Type = TokenType.Order, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "BY"))))
                    {
                        // BY is only taken when a boundary character follows it, so an identifier
                        // such as BYTE still lexes as one symbol.
                        yield return new Token { Type = TokenType.By, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "ASC"))))
                    {
                        yield return new Token { Type = TokenType.Ascending, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "DESC"))))
                    {
                        yield return new Token { Type = TokenType.Descending, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "TABLE"))))
                    {
                        yield return new Token { Type = TokenType.Table, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "EXCEPT"))))
                    {
                        yield return new Token { Type = TokenType.Except, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "WITH"))))
                    {
                        yield return new Token { Type = TokenType.With, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "MAP"))))
                    {
                        yield return new Token { Type = TokenType.Map, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "CASE"))))
                    {
                        yield return new Token { Type = TokenType.Case, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "WHEN"))))
                    {
                        yield return new Token { Type = TokenType.When, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "THEN"))))
                    {
                        yield return new Token { Type = TokenType.Then, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "IF"))))
                    {
                        // IF sits ahead of ELSEIF in the chain but cannot match text that starts
                        // with an 'E'. ELSE, tried later, would be rejected inside ELSEIF anyway,
                        // because 'I' follows it.
                        yield return new Token { Type = TokenType.If, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "ELSEIF"))))
                    {
                        yield return new Token { Type = TokenType.ElseIf, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "RETURN")) && parser.Peek(-1) != '.')) //note the exclusion of sort.return. as in the view "select sort.return,sort.code from sort"
                    {
                        // Peek(-1) looks at the character just before the keyword. In sort.return
                        // that character is '.', so RETURN is not taken: the dot has already
                        // become a Dot token, and the word falls through to the Symbol branch.
                        yield return new Token { Type = TokenType.Return, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "BREAK"))))
                    {
                        yield return new Token { Type = TokenType.Break, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "CONTINUE"))))
                    {
                        yield return new Token { Type = TokenType.Continue, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "ELSE"))))
                    {
                        yield return new Token { Type = TokenType.Else, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "END"))))
                    {
                        yield return new Token { Type = TokenType.End, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "LET"))))
                    {
                        yield return new Token { Type = TokenType.Let, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "SET"))))
                    {
                        yield return new Token { Type = TokenType.Set, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "FOR"))))
                    {
                        yield return new Token { Type = TokenType.For, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "DO"))))
                    {
                        yield return new Token { Type = TokenType.Do, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "DONE"))))
                    {
                        yield return new Token { Type = TokenType.Done, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "ERROR"))))
                    {
                        yield return new Token { Type = TokenType.Error, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "FUNCTION"))
                        || null != (lexeme = PeekForOperatorOrNull(parser, "FUN"))))
                    {
                        // FUNCTION is tried before FUN. For "FUNCTION x" the first test succeeds;
                        // for "FUN x" FUNCTION fails and FUN matches; in FUNNY both fail the
                        // boundary check.
                        yield return new Token { Type = TokenType.Function, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "AS"))))
                    {
                        yield return new Token { Type = TokenType.As, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (recognizeAlphaKeywords && (null != (lexeme = PeekForOperatorOrNull(parser, "=>"))))
                    {
                        // The lambda arrow goes through the same matcher, but because '=' is not a
                        // letter, no boundary check applies. With keyword recognition off, '=>' is
                        // instead lexed as Equals followed by GreaterThan.
                        yield return new Token { Type = TokenType.Lambda, Start = parser.Position, Length = lexeme.Length };
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (parser.Peek() == '-')
                    {
                        // Minus is always its own one-character token, whether it means
                        // subtraction or a sign, so "-5" yields Minus and then a NumberLiteral.
                        yield return new Token { Type = TokenType.Minus, Start = parser.Position, Length = 1 };
                        parser.MoveAhead();
                    }
                    else if (parser.Peek() == '+')
                    {
                        yield return new Token { Type = TokenType.Plus, Start = parser.Position, Length = 1 };
                        parser.MoveAhead();
                    }
                    else if (parser.Peek() == '*')
                    {
                        yield return new Token { Type = TokenType.Times, Start = parser.Position, Length = 1 };
                        parser.MoveAhead();
                    }
                    else if (parser.Peek() == '=')
                    {
                        // Any '=' that did not start '=>' becomes a lone Equals token, so '=='
                        // gives two Equals tokens. By contrast, '!=', '<=' and '>=' start with
                        // another character and are taken whole from the operator table below.
                        yield return new Token { Type = TokenType.Equals, Start = parser.Position, Length = 1 };
                        parser.MoveAhead();
                    }
                    else if (null != (lexeme = PeekForOperatorOrNull(parser, operators)))
                    {
                        // The matched text is upper-cased before this test, so NOT is recognized
                        // in any letter case. LIKE, AND, OR, IN and MOD, like '!=', '<=', '>=',
                        // '/' and '&', fall to the final BinaryOperator case.
                        if (lexeme.ToUpper().Equals("NOT"))
                        {
                            yield return new Token { Type = TokenType.UnaryOperator, Start = parser.Position, Length = lexeme.Length };
                        }
                        else if (lexeme == "<")
                        {
                            yield return new Token { Type = TokenType.LessThan, Start = parser.Position, Length = 1 };
                        }
                        else if (lexeme == ">")
                        {
                            yield return new Token { Type = TokenType.GreaterThan, Start = parser.Position, Length = 1 };
                        }
                        else
                        {
                            yield return new Token { Type = TokenType.BinaryOperator, Start = parser.Position, Length = lexeme.Length };
                        }
                        // One MoveAhead serves all four classifications and uses the matched
                        // length, so '<=' advances two characters.
                        parser.MoveAhead(lexeme.Length);
                    }
                    else if (char.IsLetter(parser.Peek()) || parser.Peek() == '_' || parser.Peek() == '$')
                    {
                        // Reached only after every keyword and word operator has been rejected, so
                        // an identifier equal to a keyword becomes that keyword. One that merely
                        // begins with a keyword, such as ORDERS or INDEX, fails the boundary check
                        // and is scanned here whole.
                        length = ScanUntilSymbolEnd(parser);
                        yield return new Token { Type = TokenType.Symbol, Start = parser.Position, Length = length };
                        parser.MoveAhead(length);
                    }
                    else
                    {
                        // Everything left is a single character. Known punctuation gets its own
                        // type, and anything else becomes Unknown rather than stopping the
                        // tokenizer.
                        if (parser.Peek() == '.')
                        {
                            yield return new Token { Type = TokenType.Dot, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == ':')
                        {
                            yield return new Token { Type = TokenType.Colon, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == ';')
                        {
                            yield return new Token { Type = TokenType.Semicolon, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == ',')
                        {
                            yield return new Token { Type = TokenType.Comma, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == '(')
                        {
                            yield return new Token { Type = TokenType.OpeningParanthesis, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == ')')
                        {
                            yield return new Token { Type = TokenType.ClosingParanthesis, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == '[')
                        {
                            yield return new Token { Type = TokenType.OpeningBrace, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == ']')
                        {
                            yield return new Token { Type = TokenType.ClosingBrace, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == '{')
                        {
                            yield return new Token { Type = TokenType.OpeningCurlyBrace, Start = parser.Position, Length = 1 };
                        }
                        else if (parser.Peek() == '}')
                        {
                            yield return new Token { Type = TokenType.ClosingCurlyBrace, Start = parser.Position, Length = 1 };
                        }
                        else
                        {
                            yield return new Token { Type = TokenType.Unknown, Start = parser.Position, Length = 1 };
                        }

                        // All of these branches share one single-character advance, so even an
                        // unrecognized character moves the loop forward.
                        parser.MoveAhead();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the single keyword on to the sequence overload, so keywords and the operator table
    /// share one boundary check.
    /// </summary>
    protected string PeekForOperatorOrNull(TextParser parser, string op)
    {
        return PeekForOperatorOrNull(parser, EnumerableExtensions.Yield(op));
    }

    /// <summary>
    /// Returns the matched text, or null when nothing matches or a word match lacks a boundary. A
    /// match starting with a letter passes only at the end of the text, or when the next character
    /// is whitespace or one of ( [ { ; : ) } ] , &lt;. For example, "FROM t" and "FROM(" match
    /// FROM, but "FROMx" and "FROM.x" return null. Matches starting with a non-letter, such as
    /// '&lt;=' or '=&gt;', are returned without this check.
    /// </summary>
    protected string PeekForOperatorOrNull(TextParser parser, IEnumerable<string> operators)
    {
        string found;

        found = parser.PeekFirst(operators);

        if (found != null && char.IsLetter(found[0]))
        {
            if (parser.IsPastEof(found.Length))
            {
                return found;
            }

            var c = parser.Peek(found.Length);
            if (char.IsWhiteSpace(c) || c == '(' || c == '[' || c == '{' || c == ';' || c == ':'
                || c == ')' || c == '}' || c == ']' || c == ',' || c == '<'
                )
            {
                return found;
            }

            return null;
        }
            
        return found;
    }

    /// <summary>
    /// Measures a quoted literal from the opening quote at the current position. It returns the
    /// number of characters including both quotes, or -1 when the text ends first.
    /// </summary>
    int ScanUntilStringLiteralEnd(TextParser parser)
    {
        var quotation = parser.Peek();
        var length = 1;
        while (parser.Peek(length) != quotation && parser.Peek(length) != '\r' && !parser.IsPastEof(length)) length++;
        if (parser.IsPastEof(length))
        {
            return -1;
        }

        return length + 1;
    }

    /// <summary>
    /// Returns the comment length from the first slash up to, but not including, a carriage return,
    /// line feed or the end of the text, which leaves the line break for the next pass of the loop;
    /// "// hi" followed by a newline yields 5.
    /// </summary>
    int ScanUntilInLineCommentEnd(TextParser parser)
    {
        // the leading "//" accounts for a length of 2
        var length = 2;

        while (parser.Peek(length) != '\r' && parser.Peek(length) != '\n' && !parser.IsPastEof(length)) length++;
        return length;
    }

    /// <summary>
    /// Counts from the current digit over any following digits and dots, so "12.50 " gives 5.
    /// </summary>
    int ScanUntilNumericLiteralEnd(TextParser parser)
    {
        var length = 1;
        while (!parser.IsPastEof(length) && char.IsNumber(parser.Peek(length)) || parser.Peek(length) == '.') length++;
        return length;
    }

    /// <summary>
    /// Counts identifier characters from the current position, whose first character the caller has
    /// already checked. Letters, digits, '_' and '$' continue the identifier, so "row_2$ " gives 6
    /// and "a.b" stops at the dot with 1.
    /// </summary>
    int ScanUntilSymbolEnd(TextParser parser)
    {
        var length = 1;

        while (!parser.IsPastEof(length) && (char.IsLetterOrDigit(parser.Peek(length)) || parser.Peek(length) == '_' || parser.Peek(length) == '$')) length++;
        return length;
    }

    /// <summary>
    /// Extracts the token from the given expression.
    /// </summary>
    /// <param name="token">The token.</param>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public string Extract(Token token, string expression)
    {
        // Applies the token's offsets to the string it is given, which must be the string that was
        // tokenized; a different or shorter string gives other text or makes Substring throw.
        // Tokens of every type, including Whitespace and UnfinishedStringLiteral, come back as
        // their exact source text.
        return expression.Substring(token.Start, token.Length);
    }
}
