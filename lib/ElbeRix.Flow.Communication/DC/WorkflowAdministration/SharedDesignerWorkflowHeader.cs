using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// Names a workflow version for publishing: the object (Identity) and the version.
    /// </summary>
    [Serializable]
    public class SharedDesignerWorkflowHeader
    {
        public Guid Identity { get; set; }

        public Guid Version { get; set; }
    }
}
