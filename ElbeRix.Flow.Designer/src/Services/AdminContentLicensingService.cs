/*
 * Builds rows for an application license table by pairing each licensed app with its current
 * number of users. A null licenseUsage or a null list of licensed apps gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Home.Communication.DC.License.Content;
using ElbeRix.Flow.Designer.Controls.Admin;

namespace ElbeRix.Flow.Designer.Services
{
    public class AdminContentLicensingService
    {
        public List<ApplicationLicenseInfo> CreateApplicationLicenseInfoList(FlowServerUsageRights licenseUsage, FlowServerUsageRights currentUsage)
        {
            var licenseApplicationInfos = new List<ApplicationLicenseInfo>();
            if (licenseUsage != null)
            {
                foreach (var licenseAppInfo in licenseUsage.LicenseAppsInfos ?? new List<LicenseAppInfo>())
                {
                    licenseApplicationInfos.Add(new ApplicationLicenseInfo
                    {
                        Name = licenseAppInfo.AppName,
                        LicensedNumberOfAppUsers = licenseAppInfo.NumberOfAppUsers,
                        UsedNumberOfAppUsers = currentUsage.LicenseAppsInfos?.Where(app => app.AppId == licenseAppInfo.AppId)
                            .SingleOrDefault()?.NumberOfAppUsers ?? 0
                    });
                }
            }

            return licenseApplicationInfos;
        }
    }
}
