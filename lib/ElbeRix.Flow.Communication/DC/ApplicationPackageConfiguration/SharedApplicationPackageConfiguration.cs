using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Portal.Models;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// All settings of an application package.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageConfiguration : SharedApplicationPackageBasic
    {
        public List<SharedApplicationPackageConnector> ConnectorConfigurations { get; set; } = new List<SharedApplicationPackageConnector>();

        public List<SharedRoleTree> RoleTrees { get; set; } = new List<SharedRoleTree>();

        public List<SharedCustomProperty> Properties { get; set; } = new List<SharedCustomProperty>();

        /// <summary>
        /// The portal tabs the package shows.
        /// </summary>
        public List<TabBaseViewModel> PortalTabs { get; set; } = new List<TabBaseViewModel>();

        /// <summary>
        /// Whether the portal tabs can be edited.
        /// </summary>
        public SharedApplicationPackagePortalState PortaleState { get; set; }
    }
}
