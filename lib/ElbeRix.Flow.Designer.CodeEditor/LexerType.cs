namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// The script dialect a <see cref="QuickLexer"/> reads.
    /// </summary>
    public enum LexerType
    {
        FlowScript,
        Brfs
    }
}
