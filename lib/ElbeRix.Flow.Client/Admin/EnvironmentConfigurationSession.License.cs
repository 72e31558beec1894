using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Environment;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// The licence check of the environment.
    /// </summary>
    public partial class EnvironmentConfigurationSession
    {
        /// <summary>
        /// Checks the environment's use against its licence and gives the violations found; none
        /// when the use is within the licence.
        /// </summary>
        public IEnumerable<SharedLicenseViolation> CheckLicense()
        {
            lock (this.repository.LicenseViolations)
            {
                return this.repository.LicenseViolations.ToList();
            }
        }
    }
}
