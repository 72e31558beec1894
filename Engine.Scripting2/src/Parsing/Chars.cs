namespace Engine.Scripting2.Parsing;

/// <summary>
/// Characters the grammar looks for by name.
/// </summary>
internal static class Chars
{
    public const char BackQuote = '`';
    public const char CurlyBraceOpen = '{';
    public const char CurlyBraceClose = '}';
    public const char Hash = '#';
    public const char OpenParen = '(';
    public const char SingleQuote = '\'';
}
