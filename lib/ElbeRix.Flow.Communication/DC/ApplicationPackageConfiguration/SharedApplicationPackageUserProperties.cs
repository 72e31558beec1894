using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A user's values of one application package's custom properties.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageUserProperties
    {
        public Guid ApplicationPackageId { get; set; }

        public string ApplicationPackageName { get; set; }

        public List<SharedCustomUserProperty> UserProperties { get; set; } = new List<SharedCustomUserProperty>();
    }
}
