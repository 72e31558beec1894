using System;

namespace ElbeRix.Flow.Engine
{
    /// <summary>
    /// Finds the .NET type of a packed value by the type name written with it.
    /// </summary>
    public interface IUnpackingTypeResolver
    {
        /// <summary>
        /// The type of the name, or null when it is unknown.
        /// </summary>
        Type ResolveTypeOrNull(string typeName);
    }
}
