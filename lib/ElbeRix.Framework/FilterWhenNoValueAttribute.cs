using System;

namespace ElbeRix.Framework
{
    /// <summary>
    /// Hides a property while it has no value, or, when a property name is given, while that
    /// other property has no value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FilterWhenNoValueAttribute : Attribute
    {
        public FilterWhenNoValueAttribute()
        {
        }

        public FilterWhenNoValueAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// The property whose value decides; null means the property itself.
        /// </summary>
        public string PropertyName { get; }
    }
}
