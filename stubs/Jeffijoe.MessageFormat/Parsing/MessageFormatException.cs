// Replacement for Jeffijoe.MessageFormat (not served here): base of the errors a malformed pattern raises.
using System;

namespace Jeffijoe.MessageFormat.Parsing
{
    public class MessageFormatException : Exception
    {
        public MessageFormatException(string message, int position)
            : base(message + " (at position " + position + ")")
        {
            Position = position;
        }

        /// <summary>Index in the pattern where the fault was found.</summary>
        public int Position { get; }
    }
}
