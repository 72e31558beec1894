/*
 * Adds no members to ComponentsInPackagePanel; the roles panel derives from it.
 */
namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    public class PackagePanelRolesWorkaround : ComponentsInPackagePanel
    {
        public PackagePanelRolesWorkaround()
        {
        }
    }
}
