using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Runs a connector step's task with the step's arguments and gives back the named results.
    /// </summary>
    public interface IConnectorTaskExecutor
    {
        Task<IEnumerable<NamedTrinket>> ExecuteAsync(IExecutionContext runtimeContext, Guid workflowIdentity, Guid workflowVersion, string connectorTaskId, string connectorName, ITrinketSpace arguments, CancellationToken cancellationToken);
    }
}
