using ElbeRix.Flow.Communication.DC.Administration;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    /// <summary>
    /// Multi-select grid of the package's role groups; each row's Tag holds the role tree the panel
    /// removes or edits.
    /// </summary>
    public class AppPackageRolesGridView : AppPackageRolesGridViewWorkAround
    {
        public AppPackageRolesGridView()
        {
            base.MultiSelect = true;
        }

        public void Reload(List<SharedRoleTree> roleGroups)
        {
            // A null list gives an empty grid rather than an exception.
            roleGroups = roleGroups ?? new List<SharedRoleTree>();

            this.Columns.Clear();
            this.Rows.Clear();
            this.Columns.Add(CreateColumn("Role"));

            foreach (var roleGroup in roleGroups)
            {
                int index = this.Rows.Add();
                var row = this.Rows[index];
                row.Tag = roleGroup;
                row.Cells[0].Value = string.IsNullOrEmpty(roleGroup.DisplayName) ? roleGroup.Name : roleGroup.DisplayName;
            }

            // Cleared so no row starts selected and edit or remove has nothing to act on.
            this.ClearSelection();
        }
    }
}
