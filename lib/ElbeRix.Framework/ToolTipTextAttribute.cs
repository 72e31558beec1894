using System;

namespace ElbeRix.Framework
{
    /// <summary>
    /// A tool tip shown for a property in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ToolTipTextAttribute : Attribute
    {
        public ToolTipTextAttribute(string text)
        {
            this.Text = text;
        }

        public string Text { get; }
    }
}
