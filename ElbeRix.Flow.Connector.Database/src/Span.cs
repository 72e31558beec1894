/*
 * Holds a start and a length, both set once in the constructor.
 */
namespace ElbeRix.Flow.Connector.Database
{
    internal class Span
    {
        public Span(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; private set; }
        public int Length { get; private set; }
    }
}
