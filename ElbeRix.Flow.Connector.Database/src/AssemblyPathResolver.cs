using System;
using System.Collections.Generic;
using System.Reflection;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// Lives in an IFS AppDomain and loads the assemblies asked for there from their configured
    /// paths, looked up by simple assembly name.
    /// </summary>
    public class AssemblyPathResolver : MarshalByRefObject
    {
        public void Register(Dictionary<string, string> assemblyPaths)
        {
            var paths = new Dictionary<string, string>(assemblyPaths);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var simpleName = args.Name.Split(',')[0];
                return paths.TryGetValue(simpleName, out var path) ? Assembly.LoadFile(path) : null;
            };
        }
    }
}
