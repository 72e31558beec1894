namespace ElbeRix.Framework.Configuration
{
    /// <summary>
    /// Where the settings come from.
    /// </summary>
    public interface IConfigurationProvider
    {
        /// <summary>
        /// The raw value stored under the key, or null when there is none.
        /// </summary>
        string GetValue(string key);
    }
}
