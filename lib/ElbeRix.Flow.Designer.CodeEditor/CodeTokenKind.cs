/*
 * The kinds a tokenizer assigns to each piece of text for highlighting.
 */
namespace ElbeRix.Flow.Designer.CodeEditor
{
    public enum CodeTokenKind
    {
        Text,
        Keyword,
        Identifier,
        Variable,
        Module,
        Number,
        String,
        Comment,
        Operator
    }
}
