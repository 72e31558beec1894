using ElbeRix.Framework.Configuration;

namespace ElbeRix.Framework.DotNet.Configuration
{
    /// <summary>
    /// Settings read through a configuration provider (in the program, the exe's .config file).
    /// </summary>
    public class DotNetConfigurationManager : IConfigurationManager
    {
        private readonly IConfigurationProvider _provider;

        public DotNetConfigurationManager(IConfigurationProvider provider)
        {
            _provider = provider;
        }

        public string GetStringSetting(string key)
        {
            return _provider.GetValue(key);
        }
    }
}
