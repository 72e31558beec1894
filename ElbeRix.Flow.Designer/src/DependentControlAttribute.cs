/*
 * Marks properties only and carries no data.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DependentControlAttribute : Attribute
    {
        public DependentControlAttribute()
        {
        }
    }
}
