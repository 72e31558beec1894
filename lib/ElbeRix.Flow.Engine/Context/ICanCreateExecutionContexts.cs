using System;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Makes the execution contexts that runs (and their sub-runs) execute in.
    /// </summary>
    public interface ICanCreateExecutionContexts
    {
        IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier);

        /// <summary>
        /// Guid.Empty as the package means "no application package".
        /// </summary>
        IExecutionContext CreateExecutionContext(Guid workflowVersion, Guid executionIdentity, Guid? processIdentity, IWorkflowSupplier workflowSupplier, Guid applicationPackageId);

        Guid CreateUniqueExecutionIdentity();
    }
}
