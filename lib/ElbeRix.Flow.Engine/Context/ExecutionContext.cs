/*
 * Holds the services, identities and flags of one run and passes connector steps, checkpoints, log
 * points and run ends on to them. Log points and run ends turn the variables into text first.
 * Sub-run contexts are built from this one: they share every service and flag, get a sub-task
 * storage of this run's storage keyed by their own execution identity, keep the same root identity
 * and point back to this context as their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// The context of one run. Connector steps, checkpoints, log points and run ends are passed on
    /// to the services it was made with; a sub-run's context shares them, keeps its state in a
    /// sub-task storage of this run's storage and knows this context as its parent.
    /// </summary>
    public class ExecutionContext : IExecutionContext
    {
        /// <summary>
        /// These two receivers are not exposed on the interface and are only reachable through the
        /// reporting methods below; each sub-run context is given the same instances.
        /// </summary>
        private readonly IEventReceiver eventReceiver;
        private readonly ICheckpointTracker checkpointTracker;

        /// <summary>
        /// Each argument is stored as given, without checks. rootExecutionIdentity is copied
        /// unchanged into every sub-run, so all nested levels report the top run's root.
        /// </summary>
        public ExecutionContext(Guid executionIdentity, Guid? processIdentity, ISessionContext sessionContext, IWorkflowSupplier workflowSupplier,
            IConnectorTaskExecutor connectorTaskExecutor, IEventReceiver eventReceiver, ICheckpointTracker checkpointTracker,
            IParallelTrackDispatcher parallelTrackDispatcher, ISuitcaseResolver suitcaseResolver, IExecutionStateStorage stateStorage,
            ITreasurer treasurer, ITableTrinketFactory tableTrinketFactory, ITrinketSpace commonTrinkets, WorkflowClientType clientType,
            bool isOfflineLane, bool isScheduled, bool isDebugging, Guid rootExecutionIdentity, IExecutionContext parentContextOrNull)
        {
            ExecutionIdentity = executionIdentity;
            ProcessIdentity = processIdentity;
            SessionContext = sessionContext;
            WorkflowSupplier = workflowSupplier;
            ConnectorTaskExecutor = connectorTaskExecutor;
            this.eventReceiver = eventReceiver;
            this.checkpointTracker = checkpointTracker;
            ParallelTrackDispatcher = parallelTrackDispatcher;
            SuitcaseResolver = suitcaseResolver;
            StateStorage = stateStorage;
            Treasurer = treasurer;
            TableTrinketFactory = tableTrinketFactory;
            CommonTrinkets = commonTrinkets;
            ClientType = clientType;
            IsOfflineLane = isOfflineLane;
            IsScheduled = isScheduled;
            IsDebugging = isDebugging;
            RootExecutionIdentity = rootExecutionIdentity;
            ParentContextOrNull = parentContextOrNull;
        }

        public Guid ExecutionIdentity { get; }
        public Guid? ProcessIdentity { get; }
        public Guid RootExecutionIdentity { get; }
        public IExecutionContext ParentContextOrNull { get; }
        public ISessionContext SessionContext { get; }
        public IWorkflowSupplier WorkflowSupplier { get; }
        public IConnectorTaskExecutor ConnectorTaskExecutor { get; }
        public IParallelTrackDispatcher ParallelTrackDispatcher { get; }
        public ISuitcaseResolver SuitcaseResolver { get; }
        public IExecutionStateStorage StateStorage { get; }
        public ITreasurer Treasurer { get; }
        public ITableTrinketFactory TableTrinketFactory { get; }
        public ITrinketSpace CommonTrinkets { get; }
        public WorkflowClientType ClientType { get; }
        public bool IsOfflineLane { get; }
        public bool IsScheduled { get; }
        public bool IsDebugging { get; }

        public Task<IEnumerable<NamedTrinket>> ExecuteConnectorTaskAsync(Guid workflowIdentity, Guid workflowVersion, string connectorTaskId, string connectorName, ITrinketSpace arguments, CancellationToken cancellationToken)
        {
            // The executor is handed this context, so it works with this run's identity, session
            // and services.
            return ConnectorTaskExecutor.ExecuteAsync(this, workflowIdentity, workflowVersion, connectorTaskId, connectorName, arguments, cancellationToken);
        }

        public void ReportCheckpoint(Guid workflowIdentity, string title, string detailText)
        {
            checkpointTracker.ReportCheckpoint(workflowIdentity, title, detailText);
        }

        public void RegisterLogPoint(Guid workflowIdentity, string name, ITrinketSpace variables)
        {
            // The offline-lane flag travels with each log point; the run's end does not carry it
            // but carries the process identity instead.
            eventReceiver.RegisterLogPoint(ExecutionIdentity, workflowIdentity, name, AsText(variables), IsOfflineLane);
        }

        public void RegisterEndWorkflow(Guid workflowIdentity, DateTime startTime, ITrinketSpace variables)
        {
            // The login is null when the session has no user identity.
            eventReceiver.RegisterEndWorkflow(ExecutionIdentity, workflowIdentity, startTime, SessionContext.UserIdentity?.Login, AsText(variables), ProcessIdentity);
        }

        private static IEnumerable<KeyValuePair<string, string>> AsText(ITrinketSpace variables)
        {
            // ToList reads every value at call time, so the receiver gets the values as they were
            // when the event was registered. A null value becomes a null text, not an empty one.
            return variables.Keys.Select(k => new KeyValuePair<string, string>(k, variables.Read(k)?.ToString())).ToList();
        }

        public IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier)
        {
            // Guid.Empty stands for "no application package".
            return CreateExecutionContext(workflowVersion, executionIdentity, processIdentity, workflowSupplier, Guid.Empty);
        }

        /// <summary>
        /// A sub-run's context: same services and values, own identity and workflows, state in a
        /// sub-task storage of this run.
        /// </summary>
        public IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier, Guid applicationPackageId)
        {
            // Only the identities and the workflow supplier are new. The state goes into
            // StateStorage.CreateSubtaskStorage(executionIdentity), so a sub-run's state is kept
            // inside this run's storage under the sub-run's identity. Passing this as the parent
            // lets a sub-run reach its caller's context.
            return new ExecutionContext(executionIdentity, processIdentity, SessionContext, workflowSupplier, ConnectorTaskExecutor, eventReceiver, checkpointTracker,
                ParallelTrackDispatcher, SuitcaseResolver, StateStorage.CreateSubtaskStorage(executionIdentity), Treasurer, TableTrinketFactory, CommonTrinkets,
                ClientType, IsOfflineLane, IsScheduled, IsDebugging, RootExecutionIdentity, this);
        }

        public Guid CreateUniqueExecutionIdentity()
        {
            // The identity comes from this run's state storage, the same storage that
            // CreateExecutionContext derives sub-task storages from.
            return StateStorage.GetUniqueSubTaskExecutionIdentity();
        }
    }
}
