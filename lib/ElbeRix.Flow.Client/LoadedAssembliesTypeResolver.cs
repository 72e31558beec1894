using System;
using System.Linq;
using ElbeRix.Flow.Engine;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// Resolves packed type names (full names) among the assemblies loaded in the process.
    /// </summary>
    public class LoadedAssembliesTypeResolver : IUnpackingTypeResolver
    {
        public Type ResolveTypeOrNull(string typeName)
        {
            return Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName, false))
                .FirstOrDefault(t => t != null);
        }
    }
}
