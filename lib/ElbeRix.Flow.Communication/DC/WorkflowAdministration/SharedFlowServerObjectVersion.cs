using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// One version of a repository object.
    /// </summary>
    [Serializable]
    public class SharedFlowServerObjectVersion
    {
        public SharedFlowServerObjectVersion()
        {
            this.VersionDependencies = new List<Guid>();
            this.VersionMetaData = new Dictionary<string, string>();
        }

        public Guid ServerObjectIdentifier { get; set; }

        public Guid VersionIdentifier { get; set; }

        public int VersionNumber { get; set; }

        public bool IsActiveVersion { get; set; }

        public ServerObjectVersionState State { get; set; }

        public string CommittMessageOrNull { get; set; }

        /// <summary>
        /// The login of the user who checked the version in.
        /// </summary>
        public string CheckInUser { get; set; }

        /// <summary>
        /// The check-in time in UTC.
        /// </summary>
        public DateTime CheckInTime { get; set; }

        public List<Guid> VersionDependencies { get; set; }

        /// <summary>
        /// The versions the content names itself; may be null.
        /// </summary>
        public List<Guid> DirectDependenciesOrNull { get; set; }

        /// <summary>
        /// The version this one was made from, or Guid.Empty.
        /// </summary>
        public Guid SourceVersionIdentityOrEmpty { get; set; }

        public Dictionary<string, string> VersionMetaData { get; set; }

        public ServerObjectVersionError Errors { get; set; }
    }
}
