using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// The AppDomains that IFS tasks run in when they need isolation: one for IFS Applications 9
    /// and one for 10, made on first use and kept. The access provider assemblies of the given
    /// paths are resolved inside the new domain.
    /// </summary>
    internal static class AppDomainProvider
    {
        private static readonly object sync = new object();
        private static AppDomain ifs9Domain;
        private static AppDomain ifs10Domain;

        public static AppDomain GetIFS9Domain(Dictionary<string, string> assemblyPaths)
        {
            lock (sync)
            {
                return ifs9Domain ?? (ifs9Domain = CreateDomain("IFS9", assemblyPaths));
            }
        }

        public static AppDomain GetIFS10Domain(Dictionary<string, string> assemblyPaths)
        {
            lock (sync)
            {
                return ifs10Domain ?? (ifs10Domain = CreateDomain("IFS10", assemblyPaths));
            }
        }

        private static AppDomain CreateDomain(string name, Dictionary<string, string> assemblyPaths)
        {
            var domain = AppDomain.CreateDomain(typeof(AppDomainProvider).Namespace + "." + name, null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            if (assemblyPaths != null && assemblyPaths.Count > 0)
            {
                var resolverType = typeof(AssemblyPathResolver);
                var resolver = (AssemblyPathResolver)domain.CreateInstanceAndUnwrap(resolverType.Assembly.FullName, resolverType.FullName);
                resolver.Register(assemblyPaths);
            }
            return domain;
        }
    }
}
