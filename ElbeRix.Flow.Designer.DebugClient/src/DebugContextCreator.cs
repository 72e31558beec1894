/*
 * Builds engine execution contexts for running a workflow in the designer's debugger. The
 * constructor captures the admin session and the shared collaborators, and builds one session
 * context from the flow session and language code. Each context it creates gets new debug
 * implementations: a connector task executor that forwards to the admin session, a log point
 * receiver and a checkpoint tracker whose methods do nothing, a suitcase resolver, and execution
 * storage backed by a fresh in-memory store.
 */
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Client.Runtime;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using System;
using System.Threading;

namespace ElbeRix.Flow.Designer.DebugClient
{
    public class DebugContextCreator : ICanCreateExecutionContexts
    {

        private readonly DebugSessionContext sessionContext;
        private readonly IWorkflowAdminSession session;
        private readonly Workflow workflow;
        private readonly ConnectorTaskCollection connectorTasks;
        private readonly ITreasurer treasurer;
        private readonly IParallelTrackDispatcher parallelTrackDispatcher;
        private readonly IConnectorProvider connectorProvider;

        public DebugContextCreator(IWorkflowAdminSession session, string languageCode, Workflow workflow, ConnectorTaskCollection connectorTasks, ITreasurer treasurer, IParallelTrackDispatcher parallelTrackDispatcher, IConnectorProvider connectorProvider)
        {
            // Built once, so every context created by this instance shares the same session
            // context and user identity.
            sessionContext = new DebugSessionContext(session.FlowSession, languageCode);
            this.session = session;
            this.workflow = workflow;
            this.connectorTasks = connectorTasks;
            this.treasurer = treasurer;
            this.parallelTrackDispatcher = parallelTrackDispatcher;
            this.connectorProvider = connectorProvider;
        }

        public IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier)
        {
            // Without an application package, Guid.Empty is passed on as the package id for the
            // environment information supplier.
            return CreateExecutionContext(workflowVersion, executionIdentity, processIdentity, workflowSupplier, Guid.Empty);
        }

        public IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier, Guid applicationPackageId)
        {
            // Each call creates new InMemoryStorage, so stored execution state is not shared
            // between contexts. Table trinkets are also kept in memory. The client type is taken
            // from the flow client's context, and the execution identity is passed twice.
            return new ElbeRix.Flow.Engine.Context.ExecutionContext(executionIdentity, processIdentity, sessionContext, workflowSupplier, new DebugConnectorTaskExecutor(session, connectorTasks, treasurer, connectorProvider), new DebugLogPointReceiver(), new DebugCheckpointTracker(), parallelTrackDispatcher, new DebugSuitcaseResolver(), new DebugExecutionStorage(new InMemoryStorage()), treasurer, TableTrinketFactory.StoreInMemoryFactory(), CommonTrinkets.Create(new FlowSessionEnvironmentInformationSupplier(session.FlowSession, applicationPackageId)), session.FlowSession.FlowClient.ClientContext.ClientType.ToWorkflowClientType(), false, false, true, executionIdentity, null);
        }

        public Guid CreateUniqueExecutionIdentity()
        {
            // A random GUID on every call; earlier identities are not tracked.
            return Guid.NewGuid();
        }
    }
}
