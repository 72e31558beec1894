using System;

namespace ElbeRix.Framework
{
    /// <summary>
    /// Marks a property that the designer edits with its own editor instead of the property grid's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SpecialEditorAttribute : Attribute
    {
    }
}
