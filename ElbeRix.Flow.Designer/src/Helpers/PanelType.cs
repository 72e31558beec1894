/*
 * Designer panels: menus, workflows, connectors, properties and roles.
 */
namespace ElbeRix.Flow.Designer.Helpers
{
    public enum PanelType
    {
        Menus,
        Workflows,
        Connectors,
        Properties,
        Roles
    }
}
