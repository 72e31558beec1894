using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A user's settings within the application packages.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageUserDetails
    {
        public string Login { get; set; }
    }
}
