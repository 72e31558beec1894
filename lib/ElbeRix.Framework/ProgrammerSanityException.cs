using System;

namespace ElbeRix.Framework
{
    /// <summary>
    /// Thrown where the code reaches a state that a correct caller never brings about.
    /// </summary>
    public class ProgrammerSanityException : Exception
    {
        public ProgrammerSanityException(string message) : base(message)
        {
        }

        /// <summary>
        /// For a value of a type that a conversion has no case for.
        /// </summary>
        public static ProgrammerSanityException MissingMapping(string typeName)
        {
            return new ProgrammerSanityException("No mapping for " + typeName + ".");
        }
    }
}
