/*
 * Empty class between ComponentsInPackagePanel and PackagePanelConnectors; it adds no members.
 */
namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public class PackagePanelConnectorsWorkaround : ComponentsInPackagePanel
{
}
