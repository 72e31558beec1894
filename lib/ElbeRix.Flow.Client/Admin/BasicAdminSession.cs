/*
 * Reads the connector configurations from the repository the session was built with.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// The environment's administration: users, roles, connectors and the like.
    /// </summary>
    public partial class BasicAdminSession
    {
        private readonly FlowServerRepository repository;

        public BasicAdminSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public List<SharedConnectorConfiguration> GetConnectorConfigurations()
        {
            lock (this.repository.ConnectorConfigurations)
            {
                // ToList copies the list while the lock is held. Later additions or removals in
                // the repository do not change the caller's list, but the entries are the same
                // objects.
                return this.repository.ConnectorConfigurations.ToList();
            }
        }
    }
}
