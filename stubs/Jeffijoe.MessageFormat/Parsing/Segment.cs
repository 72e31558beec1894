// Replacement for Jeffijoe.MessageFormat (not served here): one piece of a message as the literal
// parser splits it.
namespace Jeffijoe.MessageFormat.Parsing
{
    public enum SegmentKind
    {
        /// <summary>Plain text, quotes already removed.</summary>
        Text,

        /// <summary>The inside of a top-level brace pair, e.g. "n, plural, one {x}" for "{n, plural, one {x}}".</summary>
        Literal,

        /// <summary>A '#' inside a plural case: the number being pluralised.</summary>
        Hash
    }

    public sealed class Segment
    {
        public Segment(SegmentKind kind, string content, int position)
        {
            Kind = kind;
            Content = content;
            Position = position;
        }

        public SegmentKind Kind { get; }

        public string Content { get; }

        /// <summary>Index of the content's first character in the whole pattern.</summary>
        public int Position { get; }
    }
}
