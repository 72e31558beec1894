namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// A piece of the edited text: where it starts, how long it is and what it is.
    /// </summary>
    public struct CodeToken
    {
        public CodeToken(int start, int length, CodeTokenKind kind)
        {
            Start = start;
            Length = length;
            Kind = kind;
        }

        public int Start { get; }

        public int Length { get; }

        public CodeTokenKind Kind { get; }
    }
}
