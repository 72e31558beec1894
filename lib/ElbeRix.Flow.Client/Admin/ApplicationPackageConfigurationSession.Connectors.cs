using System;
using ElbeRix.Flow.Connector.Designer;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// The environment's connectors, which the packages' connectors stand for.
    /// </summary>
    public partial class ApplicationPackageConfigurationSession
    {
        /// <summary>
        /// Gives the environment's connector provider (the workflow session's); set by the admin
        /// session.
        /// </summary>
        public Func<IConnectorProvider> EnvironmentConnectorProvider { get; set; }
    }
}
