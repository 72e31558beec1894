/*
 * Keeps a read position over a string and lets callers peek at characters and test upcoming text
 * without moving. An upper-cased copy is made on each Reset so that PeekFor can match
 * case-insensitively against upper-case patterns. Moving ahead is capped at the text length, and
 * peeks outside the text return a null character instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Engine.Scripting2.Compat;

[ExcludeFromCodeCoverage]
public class TextParser
{
    private int _pos;
    private string _text = string.Empty;
    private string _upperText = string.Empty;
    /// <summary>
    /// Peek returns this for any index before the start or past the end of the text.
    /// </summary>
    private static readonly char NullChar = '\0';

    public string Text => _text;
    public int Position => _pos;
    public int Remaining => _text.Length - _pos;

    public TextParser(string text)
    {
        Reset(text);
    }

    public void Reset(string text)
    {
        _text = text ?? string.Empty;
        _upperText = _text.ToUpper();
        _pos = 0;
    }

    public bool EndOfText => _pos >= _text.Length;

    public char Peek()
    {
        return Peek(0);
    }

    public char Peek(int ahead)
    {
        int index = _pos + ahead;
        return (index < _text.Length && index >= 0 ? _text[index] : NullChar);
    }

    public string PeekFirst(IEnumerable<string> values)
    {
        return values.FirstOrDefault(v => PeekFor(v, true));
    }

    public bool PeekFor(string str, bool expectUpper)
    {
        if (str.Length + Position > _text.Length)
        {
            return false;
        }

        for (int i = 0; i < str.Length; i++)
        {
            int index = Position + i;

            // With expectUpper the upper-cased copy is read, so str must be upper-case to match;
            // e.g. "WHEN" matches source "when", but "when" does not.
            char peekChar = (expectUpper ? _upperText[index] : _text[index]);
            if (peekChar != str[i])
            {
                return false;
            }
        }

        return true;
    }

    public void MoveAhead()
    {
        MoveAhead(1);
    }

    public void MoveAhead(int ahead)
    {
        // Capped at the text length, so EndOfText turns true instead of the position running past
        // the end.
        _pos = Math.Min(_pos + ahead, _text.Length);
    }

    public int MovePastWhitespace()
    {
        int moved = 0;
        // At the end Peek yields the null character, which is not whitespace, so the loop stops
        // there.
        while (char.IsWhiteSpace(Peek()))
        {
            moved++;
            MoveAhead();
        }

        return moved;
    }

    public bool IsPastEof(int ahead)
    {
        return Position + ahead >= Text.Length;
    }
}
