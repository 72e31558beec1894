using System;

namespace ElbeRix.Flow.Home.Communication.DC.License.Content
{
    /// <summary>
    /// Whether the licence covers one connector species.
    /// </summary>
    [Serializable]
    public class LicenseConnectorInfo
    {
        public string Species { get; set; }

        public string DisplayName { get; set; }

        public bool IsLicensed { get; set; }
    }
}
