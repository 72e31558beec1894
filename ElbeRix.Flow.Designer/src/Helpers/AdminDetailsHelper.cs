/*
 * Builds the role picker for a user's admin details. It creates a tree dialog of role domains with
 * the user's roles already checked, plus a tag cloud of inherited roles that opens the dialog when
 * used. When the dialog closes, the checked roles are turned back into inherited roles, the tags
 * are rebuilt and the property grid is notified. Nothing is returned: both controls are handed
 * over through AdminDetailsUserProfile, which the constructor must set before ConfigureTreeForm
 * runs.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Controls.PropertyGrid;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Helpers
{
    public class AdminDetailsHelper
    {
        public AdminDetailsHelper(RolesService rolesService, AdminDetailsUserProfile adminDetailsUserProfile)
        {
            AdminDetailsUserProfile = adminDetailsUserProfile;
            RolesService = rolesService;
        }

        /// <summary>
        /// Both properties are static, so each new AdminDetailsHelper replaces the service and
        /// profile that every instance sees.
        /// </summary>
        private static RolesService RolesService { get; set; }

        private static AdminDetailsUserProfile AdminDetailsUserProfile { get; set; }

        public void ConfigureTreeForm(List<SharedRole> rolesForUser, IEnumerable<SharedRole> inheritedRoles, List<SharedRoleDomain> sharedRoleDomains, AmazingPropertyGrid amazingPropertyGrid)
        {
            var treeModel = RolesService.GetTreeModel(sharedRoleDomains.ToList(), rolesForUser);

            // A node starts checked only when its model is a SharedRole or
            // SharedApplicationPackageRole whose Path equals the Path of some role in
            // rolesForUser.
            var treeForm = new TreeSelectorForm(treeModel, n => (((n.Model as SharedRole) is not null || (n.Model as SharedApplicationPackageRole) is not null) && rolesForUser.Any(cr =>
                                                                    cr.Path == ((n.Model as SharedRole)?.Path) ||
                                                                    cr.Path == ((n.Model as SharedApplicationPackageRole)?.Path))) ? CheckState.Checked : CheckState.Unchecked, RolesService.GetInheritChildrenFromRoleTreeFunction())
            {
                StartPosition = FormStartPosition.CenterParent, Text = "Roles"
            };

            // Roles the user holds directly get the solid blue. Roles that are only inherited get
            // the same blue at alpha 150, so they look faded.
            var tagCollection = new TagCloudControl(inheritedRoles.Select(r => new TagControl()
            {
                Text = r.DisplayName,
                BackColor = rolesForUser.Any(e => e.Path == r.Path) ? Color.FromArgb(0, 170, 229) : Color.FromArgb(150, 0, 170, 229),
                ForeColor = Color.White
            }), delegate
            {
                treeForm.ShowDialog(AdminDetailsUserProfile);
            });

            treeForm.FormClosed += (_, _) =>
            {
                // Only SharedRole nodes with a Path count here, so checked application package
                // roles never reach the tags.
                var checkedRoles = treeForm.GetChecked().Where(n => n.Model is SharedRole).Select(n => n.Model as SharedRole).Where(n => n.Path is not null);

                var inheritedRoles = sharedRoleDomains.SelectMany(x => x.RoleTrees).SelectMany(t => t.GetInheritedRoles(checkedRoles));
                tagCollection.SetTags(inheritedRoles.Select(r => new TagControl()
                {
                    Text = r.DisplayName,
                    BackColor = checkedRoles.Any(e => e.Path == r.Path) ? Color.FromArgb(0, 170, 229) : Color.FromArgb(150, 0, 170, 229),
                    ForeColor = Color.White
                }));

                // Called after the tags are rebuilt so the grid is told about the changed
                // selection; null is passed as the argument.
                amazingPropertyGrid.OnPropertyChanged(null);
            };

            AdminDetailsUserProfile.TagCollection = tagCollection;
            AdminDetailsUserProfile.TreeForm = treeForm;
        }
    }
}
