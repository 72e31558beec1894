// Replacement for Jeffijoe.MessageFormat (not served here): raised when a pattern names an argument
// that the caller did not pass.
using System;

namespace Jeffijoe.MessageFormat
{
    public class VariableNotFoundException : Exception
    {
        public VariableNotFoundException(string variable)
            : base("The argument '" + variable + "' was not found in the arguments given to the message.")
        {
            Variable = variable;
        }

        public string Variable { get; }
    }
}
