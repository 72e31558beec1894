/*
 * Closes the generic package grid over SharedApplicationPackageConnector for the connectors grid.
 */
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    public class AppPackageConnectorsGridViewWorkAround : AppPackageGridView<SharedApplicationPackageConnector>
    {
    }
}
