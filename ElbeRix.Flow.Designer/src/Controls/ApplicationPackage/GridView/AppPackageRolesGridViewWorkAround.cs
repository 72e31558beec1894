using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    /// <summary>
    /// Closes the generic type so the subclass works with the forms designer.
    /// </summary>
    public class AppPackageRolesGridViewWorkAround : AppPackageGridView<SharedRoleTree>
    {
    }
}
