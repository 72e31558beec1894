using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A kind of connector the server can run, with the settings a configuration of it takes.
    /// </summary>
    [Serializable]
    public class SharedConnectorSpecies
    {
        public SharedConnectorSpecies()
        {
            this.ConfigurationKeys = new List<SharedConnectorConfigurationKey>();
        }

        public string Species { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The connector service that offers the species; null for a species the server runs itself.
        /// </summary>
        public Guid? ConnectorService { get; set; }

        public bool IsConnectorService => ConnectorService.HasValue;

        /// <summary>
        /// False when the server's license does not cover the species.
        /// </summary>
        public bool IsLicensed { get; set; }

        public List<SharedConnectorConfigurationKey> ConfigurationKeys { get; set; }
    }
}
