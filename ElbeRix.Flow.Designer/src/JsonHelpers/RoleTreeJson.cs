/*
 * Carries a role tree through JSON using the same four fields as SharedRoleTree, copied one to one
 * in both directions by ToShared and FromShared. The Roles list is assigned, not copied, so the
 * JSON object and the shared tree refer to the same list.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.JsonHelpers
{
    public class RoleTreeJson
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool InheritChildren { get; set; }
        public List<SharedRole> Roles { get; set; }

        public SharedRoleTree ToShared()
        {
            return new SharedRoleTree
            {
                Name = Name,
                DisplayName = DisplayName,
                InheritChildren = InheritChildren,
                Roles = Roles
            };
        }

        public static RoleTreeJson FromShared(SharedRoleTree tree)
        {
            return new RoleTreeJson
            {
                Name = tree.Name,
                DisplayName = tree.DisplayName,
                InheritChildren = tree.InheritChildren,
                Roles = tree.Roles
            };
        }
    }
}
