/*
 * Edits a role group in a property grid and saves it. Reload works on a JSON copy of the tree and
 * builds a grid in which the Roles row becomes a structure editor and the Name row a text editor,
 * plus a separate "Assigned users" section. Renaming writes into the copy and rewrites the first
 * segment of every role path. Save runs ValidateRoles, which checks the name, display name, roles
 * and name uniqueness against the server list, then passes the copy to the presenter.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC.Administration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsRoleTree : AdminDetailsGridView
    {
        protected SharedRoleTree RoleTree { get; set; }

        /// <summary>
        /// Name of the tree as it was passed to Reload, so ValidateRoles does not report the group
        /// being edited as clashing with itself.
        /// </summary>
        private string loadedName;

        public void Reload(SharedRoleTree roleTree)
        {
            // Editing a deep copy keeps changes away from the caller's object until Save sends the
            // copy.
            RoleTree = Clone(roleTree);
            loadedName = RoleTree?.Name;

            var users = new UsersByRoleControl(new List<string>(), Presenter);

            var dynamicAdapter = new ReflectingPropertyGridAdapter(RoleTree);
            var dynamicModel = CreatePropertyGridModel("Assigned users", new ContentAdapter(users) { FullWidth = true, IsExpanded = true, Height = users.Height }, false, true);

            // Replaces the grid's default editors for the Roles and Name properties as each row is
            // built.
            dynamicAdapter.BeforeDisplayProperty += (s, e) =>
            {
                if (e.PropertyInfo.Name.Equals(nameof(RoleTree.Roles)))
                {
                    var treeControl = new RoleStructureControl(RoleTree, users, Presenter)
                    {
                        Padding = new Padding(20)
                    };
                    e.SubAdapter = new ContentAdapter(treeControl) { FullWidth = true, IsExpanded = true, Height = treeControl.Height };
                    treeControl.StructureChanged += (a, b) =>
                    {
                        // Reports structure edits through the adapter as a change with no property
                        // name and no value.
                        e.Adapter.OnPropertyChanged(null, null);
                    };
                }

                if (e.PropertyInfo.Name == nameof(SharedRoleTree.Name))
                {
                    var nameControl = new TypeControl();
                    // A null value clears the name with no path update or notification, and an
                    // unchanged value does nothing. Any other value sets the name, rewrites the
                    // role paths and notifies the adapter.
                    nameControl.Bind(typeof(string), null, (val, script) =>
                    {
                        if (val == null)
                        {
                            RoleTree.Name = string.Empty;
                            return;
                        }

                        if (RoleTree.Name == val.ToString())
                        {
                            return;
                        }
                        RoleTree.Name = val as string;
                        UpdateRolePaths(RoleTree.Name, RoleTree.Roles);
                        e.Adapter.OnPropertyChanged(null, val);
                    });
                    nameControl.SetValue(RoleTree.Name);
                    nameControl.Padding = new Padding(1, 3, 3, 3);
                    // The name is editable only while it is empty, as for a new group or after a
                    // clash cleared it.
                    nameControl.Enabled = string.IsNullOrEmpty(RoleTree.Name);

                    e.Control = nameControl;
                }
            };

            amazingPropertyGrid.PropertyGridAdapter = new AdapterCollection
            {
                dynamicAdapter,
                dynamicModel
            };
            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedRoleTree)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedRoleTree), amazingPropertyGrid);
        }

        protected override async Task<bool> Save()
        {
            // No save happens when validation fails. The save call's result is discarded, so any
            // save that completes returns true.
            if (!await ValidateRoles())
            {
                return false;
            }

            _ = await ProgressService.ExecuteWithProgress(Presenter.SaveRoleTreeAsync(RoleTree));

            return true;
        }

        protected async Task<bool> ValidateRoles()
        {
            if (string.IsNullOrEmpty(RoleTree.Name) || string.IsNullOrEmpty(RoleTree.DisplayName))
            {
                MessageBox.Show($"You must provide a name and ID for the role group!", "Provide name and ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (RoleTree.Roles == null || !RoleTree.Roles.Any())
            {
                MessageBox.Show($"Role group does not contain any roles!", "No roles", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            var roleTrees = await Presenter.GetRoleTreesAsync();
            // Any other existing group with the same name fails the check; the group loaded for
            // editing keeps its own name.
            if (roleTrees.Any(r => r.Name == RoleTree.Name && (string.IsNullOrEmpty(loadedName) || r.Name != loadedName)))
            {
                MessageBox.Show($"Role group with name {RoleTree.Name} already exists!", "Role already exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Clearing the name and reloading enables the name editor again. Reload also sets
                // loadedName to empty, so the next check treats the group as new.
                RoleTree.Name = string.Empty;
                UpdateRolePaths(RoleTree.Name, RoleTree.Roles);
                Reload(RoleTree);
                return false;
            }

            return true;
        }

        private static SharedRoleTree Clone(SharedRoleTree roleTree)
        {
            if (roleTree == null)
            {
                return null;
            }
            // A serialize and deserialize round trip copies the nested roles as well, not just the
            // top object.
            return JsonConvert.DeserializeObject<SharedRoleTree>(JsonConvert.SerializeObject(roleTree));
        }

        private PropertyGridModel CreatePropertyGridModel(string name, IAmazingPropertyGridAdapter contentAdapter, bool readOnly = false, bool isExpanded = false)
        {
            return new PropertyGridModel(new IPropertyGridItem[]
            {
                new PropertyGridModelItem() { Name = name, SubAdapter = contentAdapter },
            })
            { IsExpanded = isExpanded };
        }

        /// <summary>
        /// Replaces the first path segment of each role and its descendants, recursively. For
        /// example, with name "New", "Old/Team/Lead" becomes "New/Team/Lead", and a path with no
        /// slash becomes just "New".
        /// </summary>
        private void UpdateRolePaths(string name, List<SharedRole> roles)
        {
            foreach (var role in roles)
            {
                var paths = role.Path.Split('/');
                paths[0] = name;
                role.Path = string.Join("/", paths);
                UpdateRolePaths(name, role.Children);
            }
        }
    }
}
