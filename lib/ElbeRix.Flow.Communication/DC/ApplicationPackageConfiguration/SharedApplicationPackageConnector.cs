using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A connector an application package uses.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageConnector
    {
        /// <summary>
        /// The name the package's workflows use for the connector.
        /// </summary>
        public string NewConnectorName { get; set; }

        /// <summary>
        /// The environment's connector configuration it stands for.
        /// </summary>
        public string MappedConnectorName { get; set; }

        public string Species { get; set; }
    }
}
