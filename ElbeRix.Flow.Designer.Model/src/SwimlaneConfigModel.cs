/*
 * Tracks which role paths are checked. Role domains are loaded first; checked names are then added
 * from strings or rebuilt from selected roles.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Model
{
    public class SwimlaneConfigModel
    {
        public HashSet<string> CheckedNames { get; } = new HashSet<string>();

        private readonly AdminSession adminSession;

        public SwimlaneConfigModel()
        {
            this.adminSession = adminSession;
        }

        public IEnumerable<SharedRoleDomain> RoleDomains { get; private set; }

        public void ReloadServerRoles(List<SharedRoleDomain> sharedRoleDomains)
        {
            this.RoleDomains = sharedRoleDomains;
        }

        /// <summary>
        /// Adds to the existing set without clearing it; a repeated name is kept once.
        /// </summary>
        public void ReloadCheckedRoles(IEnumerable<string> roles)
        {
            foreach (var role in roles)
            {
                CheckedNames.Add(role);
            }
        }

        /// <summary>
        /// Needs ReloadServerRoles first, because a null RoleDomains makes SelectMany throw. The
        /// set is cleared, then refilled with the path of every explicit role that each role tree
        /// reports.
        /// </summary>
        public void SetSelectedRoles(IEnumerable<SharedRole> roles)
        {
            CheckedNames.Clear();
            foreach (var node in this.RoleDomains.SelectMany(x => x.RoleTrees).SelectMany(t => t.GetExplicitRoles(roles)))
            {
                CheckedNames.Add(node.Path);
            }
        }
    }
}
