namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// The environment's own settings: what the customer's licence allows, its languages.
    /// </summary>
    public partial class EnvironmentConfigurationSession : ICustomerExtendedInfoProvider
    {
        private readonly FlowServerRepository repository;

        public EnvironmentConfigurationSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public CustomerExtendedInfo GetCustomerExtendedInfo()
        {
            return this.repository.CustomerExtendedInfo;
        }
    }
}
