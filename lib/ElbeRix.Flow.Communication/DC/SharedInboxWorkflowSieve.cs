using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// Lets an inbox show the tasks of one workflow.
    /// </summary>
    [Serializable]
    public class SharedInboxWorkflowSieve
    {
        public Guid WorkflowIdentity { get; set; }

        public SieveType Type { get; set; }
    }
}
