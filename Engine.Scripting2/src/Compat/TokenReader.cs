/*
 * Moves a cursor over a token list that starts before the first token, so Read must be called
 * before Current or ExtractCurrent. Past the end, Current is null and IsAtEnd is true. MatchTokens
 * and ScanUntil look ahead on a Clone, so the caller's position does not move. Token types listed
 * through SuppressingKeywords come back as Symbol from Current and Next, while the
 * whitespace-skipping lookups and ExtractCurrent read the raw list and source text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Compat;

[ExcludeFromCodeCoverage]
public class TokenReader
{
    private readonly List<Flow6Tokenizer.Token> tokens;
    private readonly string source;
    /// <summary>
    /// -1 means before the first token; the first Read moves to 0.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Token types that Current and Next report as Symbol; null suppresses nothing.
    /// </summary>
    private Flow6Tokenizer.TokenType[] suppressedKeywords;

    /// <summary>
    /// Advances this same instance and returns it, so `reader++` in a statement is just Read.
    /// </summary>
    public static TokenReader operator ++(TokenReader reader)
    {
        reader.Read();

        return reader;
    }

    public TokenReader(string source, IEnumerable<Flow6Tokenizer.Token> tokens)
    {
        this.tokens = tokens.ToList();
        this.source = source;
    }

    public TokenReader Clone()
    {
        // The new reader gets its own list copy, the same position and the same suppressed types,
        // so reading it leaves this reader unchanged.
        var clone = new TokenReader(source, tokens).At(index);

        clone.SuppressingKeywords(suppressedKeywords);

        return clone;
    }

    public void SkipWhile(Func<Flow6Tokenizer.Token,bool> predicate)
    {
        while (predicate.Invoke(Current) && !IsAtEnd)
        {
           Read();
        }
    }

    public void SkipWhiteSpaceAndComments()
    {
        while(CurrentIs(Flow6Tokenizer.TokenType.Whitespace)
              || CurrentIs(Flow6Tokenizer.TokenType.InLineComment))
        {
            Read();
        }
    }

    public bool MatchTokens(params Flow6Tokenizer.TokenType[] tokenTypes)
    {
        var clone = Clone();

        // Types must match in order, skipping whitespace and inline comments between them but not
        // before the first; e.g. `let f = function` matches Let, Symbol, Equals, Function.
        foreach (var tokenType in tokenTypes)
        {
            if (!clone.CurrentIs(tokenType))
            {
                return false;
            }
            clone.Read();
            clone.SkipWhiteSpaceAndComments();
        }

        return true;
    }

    protected TokenReader At(int index)
    {
        this.index = index;

        return this;
    }

    public bool Read()
    {
        index++;

        // Returns false once the index reaches the token count.
        return index < tokens.Count;
    }

    public TokenReader SuppressingKeywords(params Flow6Tokenizer.TokenType[] tokenTypes)
    {
        suppressedKeywords = tokenTypes;

        return this;
    }

    private Flow6Tokenizer.Token SuppressIfNeeded(Flow6Tokenizer.Token token)
    {
        if (token == null)
        {
            return null;
        }

        if (suppressedKeywords != null && suppressedKeywords.Contains(token.Type))
        {
            // Keeps the original span, so Extract and ExtractCurrent still return the keyword's
            // text.
            return new Flow6Tokenizer.Token
            {
                Start = token.Start,
                Type  = Flow6Tokenizer.TokenType.Symbol,
                Length = token.Length
            };
        }

        return token;
    }

    public Flow6Tokenizer.Token Current
    {
        get
        {
            if (index == -1)
            {
                throw new InvalidOperationException("You must call Read() before accessing the value of the reader");
            }

            return !IsAtEnd ? SuppressIfNeeded(tokens[index]) : null;
        }
    }

    public string GetLeadingWhitespace()
    {
        if (index == 0)
        {
            return "";
        }

        var token = tokens[index-1];

        if (token.Type == Flow6Tokenizer.TokenType.Whitespace)
        {
            // Keeps the spaces at the end of the whitespace, back to the last non-space char; e.g.
            // "\n    " gives four spaces.
            return string.Join("", Extract(token).Reverse().TakeWhile(c => c == ' '));
        }

        return "";
    }

    public bool CurrentIs(Flow6Tokenizer.TokenType type)
    {
        if (IsAtEnd)
        {
            return false;
        }

        // Uses the suppressed view, so a suppressed keyword matches Symbol, not its own type.
        return Current.Type == type;
    }


    public bool PreviousIs(Flow6Tokenizer.TokenType type)
    {
        if (IsAtStart)
        {
            return false;
        }
        
        var previous = PreviousBeforeWhitespace();

        return previous != null && previous.Type == type;
    }


    /// <summary>
    /// Does not skip whitespace, unlike NextAfterWhitespace.
    /// </summary>
    public Flow6Tokenizer.Token Next => !IsAtLast && !IsAtEnd ? SuppressIfNeeded(tokens[index + 1]) : null;

    /// <summary>
    /// Lazy; the current token is not included, the end token is excluded, and if it never appears
    /// every remaining token is yielded.
    /// </summary>
    public IEnumerable<Flow6Tokenizer.Token> ScanUntil(Flow6Tokenizer.TokenType endType)
    {
        var copy = Clone();

        while (copy.Read())
        {
            if (copy.Current.Type == endType)
            {
                yield break;
            }

            yield return copy.Current;
        }   
    }

    public Flow6Tokenizer.Token PreviousBeforeWhitespace()
    {
        if (IsAtStart)
        {
            return null;
        }

        // Skips only whitespace tokens; inline comments are returned, and suppression does not
        // apply.
        for(var i = index-1; i > 0; i--)
        {
            if (tokens[i].Type != Flow6Tokenizer.TokenType.Whitespace)
            {
                return tokens[i];
            }
        }

        return null;
    }

    public Flow6Tokenizer.Token NextAfterWhitespace()
    {
        if (IsAtLast || IsAtEnd)
        {
            return null;
        }

        // Reads the raw list, so a suppressed keyword keeps its own type here.
        for (var i = index+1; i < tokens.Count; i++)
        {
            if (tokens[i].Type != Flow6Tokenizer.TokenType.Whitespace)
            {
                return tokens[i];
            }
        }

        return null;
    }

    public string Extract(Flow6Tokenizer.Token token) => source.Substring(token.Start, token.Length);

    public string ExtractCurrent()
    {
        if (index == -1)
        {
            throw new InvalidOperationException("You must call Read() before getting the current value of the reader");
        }

        // Reads the raw span, so suppression has no effect on the text.
        return !IsAtEnd ? source.Substring(tokens[index].Start, tokens[index].Length) : null;
    }

    /// <summary>
    /// On the last token, Next and NextAfterWhitespace return null.
    /// </summary>
    public bool IsAtLast => index == tokens.Count-1;
    public bool IsAtStart => index == 0;
    public bool IsAtEnd => index >= tokens.Count;
}
