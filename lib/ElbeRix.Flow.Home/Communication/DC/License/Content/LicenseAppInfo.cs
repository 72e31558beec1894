using System;

namespace ElbeRix.Flow.Home.Communication.DC.License.Content
{
    /// <summary>
    /// The number of app users licensed (or used) for one app.
    /// </summary>
    [Serializable]
    public class LicenseAppInfo
    {
        public Guid AppId { get; set; }

        public string AppName { get; set; }

        public int NumberOfAppUsers { get; set; }
    }
}
