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
    }
}
