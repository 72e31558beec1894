/*
 * Builds the set of administration sessions from one FlowSession and exposes them as properties;
 * every session except the workflow one receives the session's server repository. It also hands
 * out subscription sessions for other servers, looked up by address in a shared server table.
 */
namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// The administration session over one signed-in Flow session.
    /// </summary>
    public class AdminSession : IAdminSession
    {
        public AdminSession(FlowSession flowSession)
        {
            this.FlowSession = flowSession;
            var repository = flowSession.FlowServerContact.Repository;
            this.WorkflowAdminSession = new WorkflowAdminSession(flowSession);
            this.MenuConfigurationSession = new MenuConfigurationSession(repository);
            this.ApplicationPackageConfigurationSession = new ApplicationPackageConfigurationSession(repository);
            // A lambda rather than a value, so the package session reads the workflow session's
            // connector provider each time it asks, not once here.
            this.ApplicationPackageConfigurationSession.EnvironmentConnectorProvider = () => this.WorkflowAdminSession.ConnectorProvider;
            this.LocalSubscriptionSession = new WorkflowSubscriptionSession(repository);
            this.BasicAdminSession = new BasicAdminSession(repository);
            this.BrandingSession = new BrandingSession(repository);
            this.MonitoringSession = new MonitoringSession(repository);
            this.EnvironmentConfigurationSession = new EnvironmentConfigurationSession(repository);
        }

        public FlowSession FlowSession { get; }

        public IWorkflowAdminSession WorkflowAdminSession { get; }

        public MenuConfigurationSession MenuConfigurationSession { get; }

        public ApplicationPackageConfigurationSession ApplicationPackageConfigurationSession { get; }

        public ServerBusState ServerBusState { get; } = new ServerBusState();

        public WorkflowSubscriptionSession LocalSubscriptionSession { get; }

        public BasicAdminSession BasicAdminSession { get; }

        public BrandingSession BrandingSession { get; }

        public MonitoringSession MonitoringSession { get; }

        public EnvironmentConfigurationSession EnvironmentConfigurationSession { get; }

        /// <summary>
        /// A subscription session with the server at the address (this server's own when the
        /// address is its own).
        /// </summary>
        public WorkflowSubscriptionSession GetWorkflowSubscriptionSession(string serverAddress)
        {
            FlowServerRepository repository;
            lock (FlowServerRepository.Servers)
            {
                // A null address looks up the empty key, and trailing slashes are trimmed so that
                // an address ending in '/' finds the entry stored without it.
                FlowServerRepository.Servers.TryGetValue(serverAddress?.TrimEnd('/') ?? string.Empty, out repository);
            }

            return new WorkflowSubscriptionSession(repository);
        }
    }
}
