// Part of the gudusoft.gsqlparser replacement: the lexical classes of the lexer.
namespace gudusoft.gsqlparser
{
    internal enum SqlTokenKind
    {
        Whitespace,
        Comment,
        Identifier,
        QuotedIdentifier,
        String,
        Number,
        BindVariable,
        Symbol
    }
}
