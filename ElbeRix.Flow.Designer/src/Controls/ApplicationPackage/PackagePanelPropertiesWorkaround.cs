/*
 * Adds no members to ComponentsInPackagePanel; the properties panel derives from it.
 */
using System.Windows.Forms;


namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    public class PackagePanelPropertiesWorkaround : ComponentsInPackagePanel
    {
        public PackagePanelPropertiesWorkaround()
        {
        }
    }
}
