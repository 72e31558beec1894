namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// What a <see cref="TemplateStringTokenizer"/> reads: a text with {expressions} in it, or
    /// an expression as a whole (a script, a FlowScript, a loop's filter).
    /// </summary>
    public enum TokenizerType
    {
        Template,
        Script,
        FlowScript,
        Loop
    }
}
