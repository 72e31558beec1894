namespace ElbeRix.Flow.Connector.Configuration
{
    /// <summary>
    /// The settings of one IFS Applications version in IFSConfiguration.
    /// </summary>
    public class IFSVersionConfiguration
    {
        public IFSVersionConfiguration(bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>Whether the version is offered as a database type.</summary>
        public bool Enabled { get; }
    }
}
