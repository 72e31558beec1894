using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user account with the roles it holds.
    /// </summary>
    [Serializable]
    public class SharedUserProfileWithRoles
    {
        public SharedUserProfile UserProfile { get; set; }

        public List<SharedRole> Roles { get; set; } = new List<SharedRole>();
    }
}
