using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// Problems the server found with a version; None when there are none.
    /// </summary>
    [Flags]
    public enum ServerObjectVersionError
    {
        None = 0,
        ImportNewRequired = 1,
        InvalidStateBackend = 2,
        InvalidWorkflowDefinitionRange = 4
    }
}
