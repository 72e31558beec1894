using System;

namespace ElbeRix.Flow.Communication.DC.Environment
{

    /// <summary>
    /// The licence the server runs under.
    /// </summary>
    [Serializable]
    public class SharedLicenseInfo
    {
        /// <summary>
        /// The licensed rights, as the JSON of a FlowServerUsageRights.
        /// </summary>
        public string FlowServerUsageRightsSerialized { get; set; }

        /// <summary>
        /// The server's current usage, as the JSON of a FlowServerUsageRights.
        /// </summary>
        public string FlowServerUsageStateSerialized { get; set; }
    }
}
