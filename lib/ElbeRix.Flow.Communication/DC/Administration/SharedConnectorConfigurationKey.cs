using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// One setting of a connector species. Connector services store their settings under Id, the
    /// server's own species under Key.
    /// </summary>
    [Serializable]
    public class SharedConnectorConfigurationKey
    {
        public Guid Id { get; set; }

        public string Key { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// How the value is edited and stored, e.g. "Password", "MultiLineText", "Hidden".
        /// </summary>
        public string Type { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Position of the setting in the editor.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The allowed values; null when any value may be entered.
        /// </summary>
        public List<string> Values { get; set; }
    }
}
