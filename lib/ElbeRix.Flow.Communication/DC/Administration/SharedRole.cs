using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A role in a role tree. Path names the role uniquely (the names from the tree's top down to it).
    /// </summary>
    [Serializable]
    public class SharedRole
    {
        public SharedRole()
        {
            this.Children = new List<SharedRole>();
        }

        public string Path { get; set; }

        public string DisplayName { get; set; }

        public List<SharedRole> Children { get; set; }
    }
}
