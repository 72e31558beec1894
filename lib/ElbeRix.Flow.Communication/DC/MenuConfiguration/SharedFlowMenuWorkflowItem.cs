using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.MenuConfiguration
{

    /// <summary>
    /// A workflow that a menu offers to start.
    /// </summary>
    [Serializable]
    public class SharedFlowMenuWorkflowItem
    {
        public Guid ItemIdentifier { get; set; }

        public Guid ServerObjectIdentifier { get; set; }

        /// <summary>
        /// Null when the workflow has no published version.
        /// </summary>
        public List<string> RolesWhichCanStartWorkflow { get; set; }

        public bool HasSwimlanes { get; set; }
    }
}
