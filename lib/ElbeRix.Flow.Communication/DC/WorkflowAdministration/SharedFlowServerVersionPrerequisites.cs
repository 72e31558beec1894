using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// What a version needs from the server before it can run.
    /// </summary>
    [Serializable]
    public class SharedFlowServerVersionPrerequisites
    {
    }
}
