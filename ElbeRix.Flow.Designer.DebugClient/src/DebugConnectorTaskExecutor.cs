/*
 * Runs connector tasks during a debug session. Each task is looked up by its id in the supplied
 * task collection and sent to the admin session for execution, together with the treasurer. When a
 * connector provider is present, the task's connector instance name may first be mapped back to an
 * application package configuration name. The session returns a dictionary, which is converted to
 * named trinkets.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.DebugClient
{
    internal class DebugConnectorTaskExecutor : IConnectorTaskExecutor
    {

        private readonly IWorkflowAdminSession _session;
        private readonly ConnectorTaskCollection _tasks;
        private readonly ITreasurer _treasurer;
        private readonly IConnectorProvider _connectorProvider;

        public DebugConnectorTaskExecutor(IWorkflowAdminSession session, ConnectorTaskCollection tasks, ITreasurer treasurer, IConnectorProvider connectorProvider)
        {
            _session = session;
            _tasks = tasks;
            _treasurer = treasurer;
            _connectorProvider = connectorProvider;
        }

        public async Task<IEnumerable<NamedTrinket>> ExecuteAsync(IExecutionContext runtimeContext, Guid workflowIdentity, Guid workflowVersion, string connectorTaskId, string connectorName, ITrinketSpace arguments, CancellationToken cancellationToken)
        {
            // The task id must be a key of the collection. This indexer lookup is the only use
            // made of connectorTaskId; the other identity and name parameters are not read in this
            // method.
            ConnectorTask connectorTask = _tasks.ConnectorTasks[connectorTaskId];

            // If the connectortask is a application package one, we must resolve
            //  the connector-name in the case it was changed.
            if (_connectorProvider != null)
            {
                // FirstOrDefault takes the first configuration whose NewConnectorName equals the
                // task's current instance name. With no match, apc is null and the name stays as
                // it is.
                SharedApplicationPackageDesignerConnector apc = _connectorProvider.ApplicationPackageConnectorConfigurations.FirstOrDefault(x => x.NewConnectorName.Equals(connectorTask.ConnectorInstanceName));
                if (apc != null)
                {
                    // For example, a task naming a configuration's new name is given that
                    // configuration's Name before execution.
                    connectorTask.ConnectorInstanceName = apc.Name;
                }
            }

            // Arguments are flattened into a dictionary for the session call.
            // ConfigureAwait(false) lets the conversion of the result run without returning to the
            // caller's synchronization context.
            return (await _session.ExecuteConnectorTaskAsync(connectorTask, arguments.ToTrinketDictionary(), _treasurer).ConfigureAwait(false)).ToNamedTrinkets();
        }
    }
}
