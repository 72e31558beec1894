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
        public List<SharedConnectorUserSettings> ConnectorUserSettings { get; set; } = new List<SharedConnectorUserSettings>();
    }
}
