/*
 * Empty class between ComponentsInPackagePanel and PackagePanelPortalTabs; it adds no members.
 */
namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public class PackagePanelPortalTabsWorkaround : ComponentsInPackagePanel
{
}
