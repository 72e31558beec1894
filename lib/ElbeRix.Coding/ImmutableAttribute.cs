using System;

namespace ElbeRix.Coding
{
    /// <summary>
    /// Marks a type whose instances do not change after construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class ImmutableAttribute : Attribute
    {
    }
}
