using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// All of one user's connector settings.
    /// </summary>
    [Serializable]
    public class SharedProfileConnectorsUserSettings
    {
        /// <summary>
        /// The user the settings belong to.
        /// </summary>
        public SharedUserProfile Profile { get; set; }

        public List<SharedConnectorUserSettings> Connectors { get; set; } = new List<SharedConnectorUserSettings>();
    }
}
