using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// The content of a version (workflow XML) with the versions it depends on.
    /// </summary>
    [Serializable]
    public class SharedFlowServerVersionData
    {
        public Guid VersionIdentifier { get; set; }

        public string Data { get; set; }

        public List<Guid> VersionDependencies { get; set; } = new List<Guid>();

        /// <summary>
        /// The versions the content names itself, without those reached through them; may be null.
        /// </summary>
        public List<Guid> DirectDependenciesOrNull { get; set; }

        public ServerObjectVersionError Errors { get; set; }
    }
}
