/*
 * Reports a command bind parameter that has no entry in the supplied input, and names it in the
 * message.
 */
using System;
using System.Linq;

namespace ElbeRix.Flow.Connector.Database
{
    [Serializable]
    internal class MissingParameterException : Exception
    {
        public MissingParameterException(string parameterName)
            : base(string.Format("The parameter '{0}' is missing from the input", parameterName))
        {
        }
    }
}
