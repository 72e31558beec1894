using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A connector service that has reported to the server.
    /// </summary>
    [Serializable]
    public class SharedConnectorService
    {
        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool CanTestCredentials { get; set; }

        public DateTime LastContact { get; set; }

        public string Version { get; set; }
    }
}
