/*
 * Holds one row of license figures for a user type, all kept as strings.
 */
namespace ElbeRix.Flow.Designer.Controls.Admin
{
    internal class UserTypesLicenseInfo
    {
        public string Type { get; set; }
        public string Used { get; set; }
        public string Licensed { get; set; }
    }
}
