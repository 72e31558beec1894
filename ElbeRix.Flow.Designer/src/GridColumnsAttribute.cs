/*
 * Marker attribute for properties only; it carries no data.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GridColumnsAttribute : Attribute { }
}
