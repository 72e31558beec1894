using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A named group of role trees (the environment's, or an application package's).
    /// </summary>
    [Serializable]
    public class SharedRoleDomain
    {
        public SharedRoleDomain()
        {
            this.RoleTrees = new List<SharedRoleTree>();
        }

        public string Name { get; set; }

        public List<SharedRoleTree> RoleTrees { get; set; }
    }
}
