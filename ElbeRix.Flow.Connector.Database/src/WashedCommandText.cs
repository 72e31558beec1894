/*
 * Wraps a command text string in its own type; the text is read-only after construction.
 */
namespace ElbeRix.Flow.Connector.Database
{
    public class WashedCommandText
    {
        public WashedCommandText(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
