using System;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Communication.DC.MenuConfiguration
{

    /// <summary>
    /// An entry of a menu: either a workflow item or an inbox.
    /// </summary>
    [Serializable]
    public class SharedDesignerMenuItem
    {
        public Guid ItemIdentifier { get; set; }

        public SharedFlowMenuWorkflowItem WorkflowItemOrNull { get; set; }

        public SharedInboxConfiguration InboxConfigurationOrNull { get; set; }
    }
}
