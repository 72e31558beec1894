using System.Threading.Tasks;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;

namespace ElbeRix.Flow.Designer.Services
{
    /// <summary>
    /// Provides utility functions for license server communication.
    /// </summary>
    public class LicenseFlowHomeCallerService
    {
        /// <summary>
        /// Stand-in for the license server call that downloads the customer license of the given key and
        /// installs it on the environment: no license server is reachable from this build, so the request
        /// is always refused, the returned task fails and no license is installed.
        /// </summary>
        public static Task DownloadCustomerLicense(AdminSession adminSession, string customerLicenseKey)
        {
            return Task.FromException(new FlowClientUserMessageException(
                "The license server refused the customer license key; no license was downloaded."));
        }
    }
}
