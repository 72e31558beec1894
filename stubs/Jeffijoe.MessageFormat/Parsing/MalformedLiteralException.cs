// Replacement for Jeffijoe.MessageFormat (not served here): a brace argument whose inside does not
// read as "name", "name, plural, ..." or "name, select, ...".
namespace Jeffijoe.MessageFormat.Parsing
{
    public class MalformedLiteralException : MessageFormatException
    {
        public MalformedLiteralException(string message, int position) : base(message, position)
        {
        }
    }
}
