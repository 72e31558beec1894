/*
 * Marker attribute with no members or arguments; it matters only by being present.
 */
using System;

namespace ElbeRix.Flow.Designer.Model
{
    public class LinkAttribute : Attribute
    {
        public LinkAttribute()
        {
        }
    }
}
