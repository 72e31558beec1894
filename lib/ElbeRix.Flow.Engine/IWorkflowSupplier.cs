using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine
{
    /// <summary>
    /// Hands the engine the workflows it runs, by version, and the headers of shared workflows.
    /// </summary>
    public interface IWorkflowSupplier
    {
        IEnumerable<SharedWorkflowHeader> SharedWorkflowHeaders { get; }

        Workflow SupplyWorkflow(Guid version);
    }
}
