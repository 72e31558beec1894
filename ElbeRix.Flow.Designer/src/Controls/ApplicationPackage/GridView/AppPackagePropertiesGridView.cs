/*
 * Lists custom properties by name in one column, allowing several rows to be selected.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    public class AppPackagePropertiesGridView : AppPackagePropertiesGridViewWorkAround
    {
        public AppPackagePropertiesGridView()
        {
            base.MultiSelect = true;
        }

        public void Reload(List<SharedCustomProperty> properties)
        {
            // A null list gives an empty grid; columns and rows are rebuilt on every call.
            properties = properties ?? new List<SharedCustomProperty>();

            this.Columns.Clear();
            this.Rows.Clear();
            this.Columns.Add(CreateColumn("Property"));

            foreach (var property in properties)
            {
                int index = this.Rows.Add();
                var row = this.Rows[index];
                // The property object rides in the row's Tag so a selected row maps back to its
                // model.
                row.Tag = property;
                row.Cells[0].Value = property.Name;
            }

            this.ClearSelection();
        }
    }
}
