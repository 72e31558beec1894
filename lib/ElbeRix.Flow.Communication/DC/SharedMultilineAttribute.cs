using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// Marks a text property of a data contract that is edited over several lines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SharedMultilineAttribute : Attribute
    {
        public SharedMultilineAttribute(bool multiline = true)
        {
            this.Multiline = multiline;
        }

        public bool Multiline { get; }
    }
}
