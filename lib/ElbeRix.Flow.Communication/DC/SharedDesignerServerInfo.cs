using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// What the server tells the designer about itself.
    /// </summary>
    [Serializable]
    public class SharedDesignerServerInfo
    {
        public SharedDesignerServerInfo()
        {
            this.RoleTrees = new List<SharedRoleTree>();
        }

        public List<SharedRoleTree> RoleTrees { get; set; }

        /// <summary>
        /// The workflows the server starts on system events.
        /// </summary>
        public List<SharedEventConfiguration> EventConfigurations { get; set; } = new List<SharedEventConfiguration>();
    }
}
