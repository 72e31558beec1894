// Replacement for Jeffijoe.MessageFormat (not served here): a '{' without its '}' or a stray '}'.
namespace Jeffijoe.MessageFormat.Parsing
{
    public class UnbalancedBracesException : MessageFormatException
    {
        public UnbalancedBracesException(string message, int position) : base(message, position)
        {
        }
    }
}
