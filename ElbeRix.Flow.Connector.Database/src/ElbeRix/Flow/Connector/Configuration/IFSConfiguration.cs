using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector.Configuration
{
    /// <summary>
    /// Where the IFS Applications access provider assemblies are and how they are loaded, read from
    /// IFSConfiguration.xml beside the program:
    /// &lt;IFSConfiguration ownAppDomainRequired="false"&gt;
    ///   &lt;IFS9 enabled="true" /&gt; &lt;IFS10 enabled="true" /&gt;
    ///   &lt;Assemblies version="IFS8"&gt;&lt;Assembly name="Ifs.Fnd.AccessProvider" path="..." /&gt;&lt;/Assemblies&gt;
    /// &lt;/IFSConfiguration&gt;
    /// </summary>
    public class IFSConfiguration
    {
        public const string DefaultFileName = "IFSConfiguration.xml";

        public enum IFSVersion
        {
            IFS7,
            IFS8
        }

        private readonly Dictionary<IFSVersion, Dictionary<string, string>> assemblyPaths;

        private IFSConfiguration(bool ownAppDomainRequired, IFSVersionConfiguration ifs9, IFSVersionConfiguration ifs10,
            Dictionary<IFSVersion, Dictionary<string, string>> assemblyPaths)
        {
            OwnAppDomainRequired = ownAppDomainRequired;
            IFS9Configuration = ifs9;
            IFS10Configuration = ifs10;
            this.assemblyPaths = assemblyPaths;
        }

        /// <summary>Whether IFS tasks must run in an AppDomain of their own.</summary>
        public bool OwnAppDomainRequired { get; }

        public IFSVersionConfiguration IFS9Configuration { get; }

        public IFSVersionConfiguration IFS10Configuration { get; }

        /// <summary>
        /// Reads the configuration; null when the file does not exist. Without a path, the file
        /// beside the program is read.
        /// </summary>
        public static IFSConfiguration LoadFromFile(string path = null)
        {
            path = path ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultFileName);
            if (!File.Exists(path)) return null;

            var root = XElement.Load(path);
            var paths = root.Elements("Assemblies").ToDictionary(
                set => (IFSVersion)Enum.Parse(typeof(IFSVersion), (string)set.Attribute("version"), true),
                set => set.Elements("Assembly").ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("path")));

            return new IFSConfiguration(
                (bool?)root.Attribute("ownAppDomainRequired") ?? false,
                new IFSVersionConfiguration((bool?)root.Element("IFS9")?.Attribute("enabled") ?? true),
                new IFSVersionConfiguration((bool?)root.Element("IFS10")?.Attribute("enabled") ?? true),
                paths);
        }

        /// <summary>
        /// The access provider assemblies of one version, by simple assembly name; empty when none
        /// are configured.
        /// </summary>
        public Dictionary<string, string> GetAssemblyPathsFromConfig(IFSVersion version)
        {
            return assemblyPaths.TryGetValue(version, out var paths)
                ? new Dictionary<string, string>(paths)
                : new Dictionary<string, string>();
        }
    }
}
