using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Everything one run of a workflow executes with: its identity, session, workflows,
    /// connectors, event and checkpoint receivers, state storage and value services. It also
    /// makes the contexts of the run's sub-runs.
    /// </summary>
    public interface IExecutionContext : ICanCreateExecutionContexts
    {
        Guid ExecutionIdentity { get; }

        Guid? ProcessIdentity { get; }

        Guid RootExecutionIdentity { get; }

        /// <summary>
        /// The context this sub-run was made from; null for a top-level run.
        /// </summary>
        IExecutionContext ParentContextOrNull { get; }

        ISessionContext SessionContext { get; }

        IWorkflowSupplier WorkflowSupplier { get; }

        IConnectorTaskExecutor ConnectorTaskExecutor { get; }

        IParallelTrackDispatcher ParallelTrackDispatcher { get; }

        ISuitcaseResolver SuitcaseResolver { get; }

        IExecutionStateStorage StateStorage { get; }

        ITreasurer Treasurer { get; }

        ITableTrinketFactory TableTrinketFactory { get; }

        /// <summary>
        /// Values every step can read besides the workflow's variables (user, environment).
        /// </summary>
        ITrinketSpace CommonTrinkets { get; }

        WorkflowClientType ClientType { get; }

        bool IsOfflineLane { get; }

        bool IsScheduled { get; }

        bool IsDebugging { get; }

        Task<IEnumerable<NamedTrinket>> ExecuteConnectorTaskAsync(Guid workflowIdentity, Guid workflowVersion, string connectorTaskId, string connectorName, ITrinketSpace arguments, CancellationToken cancellationToken);

        void ReportCheckpoint(Guid workflowIdentity, string title, string detailText);

        void RegisterLogPoint(Guid workflowIdentity, string name, ITrinketSpace variables);

        void RegisterEndWorkflow(Guid workflowIdentity, DateTime startTime, ITrinketSpace variables);
    }
}
