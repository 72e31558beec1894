/*
 * Two plain data shapes, each pairing a name with an allowed value held as text; one is public and
 * one internal.
 */
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public class ConnectorLicenseInfo
    {
        public string Name { get; set; }

        public string Allowed { get; set; }
    }

    internal class ClientsLicenseInfo
    {
        public string Name { get; set; }

        public string Allowed { get; set; }
    }
}
