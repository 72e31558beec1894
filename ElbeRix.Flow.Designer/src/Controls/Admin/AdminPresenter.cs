/*
 * Plain data holders. HandleLicenseEventArgs carries license info together with a demo flag.
 * ApplicationLicenseInfo pairs an application name with its used and licensed app user counts;
 * FriendlyName attributes attach readable labels to the two counts.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Environment;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public class HandleLicenseEventArgs
    {
        public SharedLicenseInfo LicenseInfo { get; set; }

        public bool IsDemo { get; set; }
    }

    public class ApplicationLicenseInfo
    {
        public string Name { get; set; }

        [Framework.FriendlyName("Used App Users")]
        public int UsedNumberOfAppUsers { get; set; }

        [Framework.FriendlyName("Licensed App Users")]
        public int LicensedNumberOfAppUsers { get; set; }
    }
}
