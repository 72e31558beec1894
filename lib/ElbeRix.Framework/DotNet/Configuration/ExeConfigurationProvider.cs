using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElbeRix.Framework.Configuration;

namespace ElbeRix.Framework.DotNet.Configuration
{
    /// <summary>
    /// Reads the appSettings section (&lt;add key="..." value="..."/&gt;) of the running program's
    /// .config file. A missing file or key gives null.
    /// </summary>
    public class ExeConfigurationProvider : IConfigurationProvider
    {
        private readonly string _configurationFile;

        public ExeConfigurationProvider()
            : this(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
        {
        }

        public ExeConfigurationProvider(string configurationFile)
        {
            _configurationFile = configurationFile;
        }

        public string GetValue(string key)
        {
            if (string.IsNullOrEmpty(_configurationFile) || !File.Exists(_configurationFile))
                return null;

            var appSettings = XDocument.Load(_configurationFile).Root?.Element("appSettings");
            return appSettings?.Elements("add")
                .LastOrDefault(e => (string)e.Attribute("key") == key)
                ?.Attribute("value")?.Value;
        }
    }
}
