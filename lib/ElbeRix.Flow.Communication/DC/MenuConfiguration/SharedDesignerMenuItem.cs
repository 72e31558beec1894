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
        /// <summary>
        /// The identifier of the workflow item or inbox the entry holds.
        /// </summary>
        public Guid ItemIdentifier => this.WorkflowItemOrNull?.ItemIdentifier ?? this.InboxConfigurationOrNull?.Identifier ?? Guid.Empty;

        public SharedFlowMenuWorkflowItem WorkflowItemOrNull { get; set; }

        public SharedInboxConfiguration InboxConfigurationOrNull { get; set; }
    }
}
