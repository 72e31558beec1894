using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user's own settings (credentials and the like) for one connector.
    /// </summary>
    [Serializable]
    public class SharedConnectorUserSettings
    {
        public string Login { get; set; }

        public Guid ConnectorId { get; set; }

        /// <summary>
        /// Name of the connector instance the settings are for.
        /// </summary>
        public string ConnectorInstance { get; set; }

        public string Username { get; set; }

        public string PasswordEncrypted { get; set; }

        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }
}
