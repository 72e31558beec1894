/*
 * Lists portal tabs by internal name in one column, allowing several rows to be selected.
 */
using ElbeRix.Flow.Communication.DC.Portal.Models;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    public class AppPackagePortalTabsGridView : AppPackagePortalTabsGridViewWorkAround
    {
        public AppPackagePortalTabsGridView()
        {
            base.MultiSelect = true;
        }

        public void Reload(List<TabBaseViewModel> portalTabs)
        {
            // A null list gives an empty grid; columns and rows are rebuilt on every call.
            portalTabs = portalTabs ?? new List<TabBaseViewModel>();

            this.Columns.Clear();
            this.Rows.Clear();
            this.Columns.Add(CreateColumn("Portal tab"));

            foreach (var tab in portalTabs)
            {
                int index = this.Rows.Add();
                var row = this.Rows[index];
                // The tab object rides in the row's Tag so a row can be mapped back to its model.
                row.Tag = tab;
                row.Cells[0].Value = tab.InternalName;
            }

            this.ClearSelection();
        }
    }
}
