/*
 * Role tree editor for one role group of an application package. Init stores the group being
 * edited, the package's group list and the package id. It marks the group as new when no group in
 * the list shares its name, then loads a serialized copy into the tree. Save validates the roles
 * and refuses names already taken. It then filters each level of roles by Path, replaces the old
 * entry or appends a new one, and saves the whole list through the presenter. Reverting changes
 * reloads the copy from the stored group.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Framework.Json.BackwordCompatibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    public class PackageRoleTree : AdminDetailsRoleTree
    {
        private ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }
        private List<SharedRoleTree> PackageRoleGroups { get; set; }
        private SharedRoleTree CurrentRoleGroup { get; set; }
        private Guid ApplicationPackageId { get; set; }
        private bool IsNew { get; set; }

        public PackageRoleTree()
        {
            // Each editor creates its own presenter for saving.
            ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            this.ChangesReverted += PackageRoleTree_ChangesReverted;
        }

        public void Init(SharedRoleTree currentRoleGroup, List<SharedRoleTree> packageRoleGroups, Guid applicationPackageId)
        {
            CurrentRoleGroup = currentRoleGroup;
            PackageRoleGroups = packageRoleGroups;
            ApplicationPackageId = applicationPackageId;
            // Example: with groups "Admins" and "Users", a group named "Editors" is new, while one
            // named "Users" is treated as an edit of the existing entry.
            IsNew = packageRoleGroups.All(g => g.Name != currentRoleGroup.Name);
            ReloadRoleTree();
        }

        private void PackageRoleTree_ChangesReverted()
        {
            ReloadRoleTree();
        }

        protected override async Task<bool> Save()
        {
            if (await ValidateRoles() == false)
                return false;

            if (RoleTree == null)
                throw new Exception("Empty role group");

            // A new group is looked up by the edited name; an existing group by its original name,
            // so a renamed group is still found.
            var existingRoleGroup = PackageRoleGroups.FirstOrDefault(g => g.Name == (IsNew ? RoleTree.Name : CurrentRoleGroup.Name));
            if (IsNew)
            {
                // A new group may not reuse a name already in the list.
                if (existingRoleGroup != null)
                {
                    MessageBox.Show("Role group with this name already exists.", "Invalid name",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                // The group being edited must still be in the list under its original name.
                if (existingRoleGroup == null)
                    throw new Exception("Edited role group doesn't exist");

                // Example: renaming "Users" to "Admins" while "Admins" exists is refused; keeping
                // the name "Users" passes because this check only runs on a rename.
                if (RoleTree.Name != CurrentRoleGroup.Name && PackageRoleGroups.Any(g => g.Name == RoleTree.Name))
                {
                    MessageBox.Show("Role group with this name already exists.", "Invalid name",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The old entry is removed and the edited tree appended, so the group moves to the
                // end of the list. The list changes before the save call, so it keeps the edit
                // even if saving throws.
                PackageRoleGroups.Remove(existingRoleGroup);
            }

            RoleTree = GetDistinctSharedRoleTree();
            PackageRoleGroups.Add(RoleTree);
            await ApplicationPackagePresenter.SaveApplicationPackageRoleGroups(ApplicationPackageId, PackageRoleGroups);

            return true;
        }

        /// <summary>
        /// Works in place: the result is RoleTree itself, with its top-level roles and every level
        /// of Children passed through Distinct keyed on Path.
        /// </summary>
        private SharedRoleTree GetDistinctSharedRoleTree()
        {
            var distinctRoleTree = RoleTree;
            distinctRoleTree.Roles = distinctRoleTree.Roles.Distinct(x => x.Path).ToList();

            foreach (var sharedRole in distinctRoleTree.Roles)
            {
                sharedRole.Children = GetDistinctRoles(sharedRole.Children);
            }

            return distinctRoleTree;
        }

        private List<SharedRole> GetDistinctRoles(List<SharedRole> roles)
        {
            // Recurses through each level of Children, applying the same Path-keyed Distinct at
            // every depth.
            var distinctRoles = roles.Distinct(x => x.Path);
            foreach (var sharedRole in roles)
            {
                sharedRole.Children = GetDistinctRoles(sharedRole.Children);
            }

            return distinctRoles.ToList();
        }

        private void ReloadRoleTree()
        {
            // A serialize and deserialize round trip gives the tree its own copy, so edits never
            // reach CurrentRoleGroup and a revert can reload it unchanged.
            var roleTreeCopy = BcSerializer.Deserialize<SharedRoleTree>(BcSerializer.Serialize(CurrentRoleGroup));
            Reload(roleTreeCopy);
        }
    }
}
