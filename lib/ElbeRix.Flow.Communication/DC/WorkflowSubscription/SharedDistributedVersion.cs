using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowSubscription
{

    /// <summary>
    /// A version another server hands out to its subscribers.
    /// </summary>
    [Serializable]
    public class SharedDistributedVersion
    {
        public Guid VersionIdentifier { get; set; }

        public Guid ServerObjectIdentifier { get; set; }

        /// <summary>
        /// The version's number on the server that hands it out.
        /// </summary>
        public int OriginVersionNumber { get; set; }

        public DateTime When { get; set; }

        public string Comment { get; set; }
    }
}
