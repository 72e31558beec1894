/*
 * Tracks a read position over a string for character-by-character parsing. Peek reads relative to
 * the position and returns '\0' outside the text instead of throwing. MoveAhead stops at the end
 * of the text, so a forward step there does nothing.
 */
using System;

namespace Engine.Scripting2.Runtime.Util;

public class TextParser
{
    private string _text = string.Empty;
    private int _pos;
    private static char NullChar = '\x0000';

    public string Text
    {
        get
        {
            return _text;
        }
    }

    public int Position
    {
        get
        {
            return _pos;
        }
    }

    public int Remaining
    {
        get
        {
            return _text.Length - _pos;
        }
    }

    public TextParser(string text)
    {
        Reset(text);
    }
        
    public void Reset(string text)
    {
        // A null text is treated as empty, so every Peek then returns '\0' and EndOfText is true.
        _text = text ?? string.Empty;
        _pos = 0;
    }

    public bool EndOfText
    {
        get
        {
            return _pos >= _text.Length;
        }
    }

    public char Peek()
    {
        return Peek(0);
    }

    public char Peek(int ahead)
    {
        int peekPos = _pos + ahead;
        if (peekPos >= _text.Length || peekPos < 0)
        {
            return NullChar;
        }
        else
        {
            return _text[peekPos];
        }
    }

    public void MoveAhead()
    {
        MoveAhead(1);
    }
        
    public void MoveAhead(int ahead)
    {
        // For example, with 5 characters and position 4, MoveAhead(2) leaves the position at 5.
        _pos = Math.Min(_pos + ahead, _text.Length);
    }

    public bool IsPastEof(int ahead)
    {
        return Position + ahead >= Text.Length;
    }
}
