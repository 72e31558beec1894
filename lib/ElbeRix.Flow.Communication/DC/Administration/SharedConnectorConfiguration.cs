using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A configured connector: its species, its settings and, for remote ones, the connector service
    /// that runs it.
    /// </summary>
    [Serializable]
    public class SharedConnectorConfiguration
    {
        public SharedConnectorConfiguration()
        {
            this.Configuration = new Dictionary<string, string>();
        }

        public Guid? Id { get; set; }

        public string Name { get; set; }

        public string Species { get; set; }

        public string ConnectorServiceName { get; set; }

        public Guid? ConnectorService { get; set; }

        /// <summary>
        /// True for a connector that runs as a connector service rather than in the designer.
        /// </summary>
        public bool IsConnectorService => ConnectorService.HasValue;

        public bool RequiresAuthentication { get; set; }

        public Dictionary<string, string> Configuration { get; set; }

        public Dictionary<string, string> ClientAuthDefinition { get; set; }

        public SharedClientAuthDefinitionType ClientAuthDefinitionType { get; set; }
    }
}
