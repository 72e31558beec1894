namespace ElbeRix.Framework.Configuration
{
    /// <summary>
    /// Reads the program's settings by key.
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// The setting's text, or null when the key is not set.
        /// </summary>
        string GetStringSetting(string key);
    }
}
