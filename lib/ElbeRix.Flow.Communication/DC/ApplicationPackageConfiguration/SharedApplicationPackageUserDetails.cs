using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A user's settings within the application packages.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageUserDetails
    {
        public string Login { get; set; }

        /// <summary>
        /// The role groups the user has in each application package.
        /// </summary>
        public List<SharedApplicationPackageRoleTrees> ApplicationPackagesRoleGroups { get; set; } = new List<SharedApplicationPackageRoleTrees>();

        /// <summary>
        /// The user's values of each application package's custom properties.
        /// </summary>
        public List<SharedApplicationPackageUserProperties> ApplicationPackagesWithUserProperties { get; set; } = new List<SharedApplicationPackageUserProperties>();
    }
}
