/*
 * Checks the license periodically through the current admin session and passes the resulting
 * violations to LicenseViolationsChecked subscribers. One lazily created instance registers with
 * the session handler, and a Windows Forms timer runs the check each minute;
 * CheckLicenseAndShowViolations triggers the same check on demand. The timer is stopped while a
 * check runs and when the session ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Environment;

namespace ElbeRix.Flow.Designer.Services
{
    public class LicenseViolationsCheckerService : ISessionDependentObject
    {
        public event EventHandler<IEnumerable<SharedLicenseViolation>> LicenseViolationsChecked;
      
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Volatile so the unlocked first read in Instance sees a fully constructed object.
        /// </summary>
        private static volatile LicenseViolationsCheckerService instance;

        private Timer CheckerTimer { get; }

        private AdminSession AdminSession { get; set; }

        private LicenseViolationsCheckerService()
        {
            CheckerTimer = new Timer();

            SessionHandler.Current.RegisterSessionDependentObject(this);
            // The async lambda is not awaited by the timer, so exceptions must be caught inside
            // CheckLicense, as they are.
            CheckerTimer.Tick += async (s, e) => await CheckLicense();
            CheckerTimer.Interval = 60000;
            CheckerTimer.Stop();
            CheckerTimer.Start();
        }

        public static LicenseViolationsCheckerService Instance
        {
            get
            {
                if (instance != null) return instance;
                lock (SyncRoot)
                {
                    // Checked again under the lock so two threads that both passed the first test
                    // create only one instance.
                    if (instance == null)
                    {
                        instance = new LicenseViolationsCheckerService();
                    }
                }
                return instance;
            }
        }

        public Task CheckLicenseAndShowViolations()
        {
            return CheckLicense();
        }

        private async Task CheckLicense()
        {
            if (AdminSession == null)
                return;

            // Stopping the timer keeps a slow check from being overlapped by the next tick.
            CheckerTimer.Stop();
            try
            {
                if (AdminSession.ServerBusState.Offline)
                {                   
                    return;
                }
                await Task.Run(() => AdminSession.EnvironmentConfigurationSession.CheckLicense());
                // Subscribers always receive a non-null sequence; an empty one means no
                // violations.
                LicenseViolationsChecked?.Invoke(this, await GetLicenseViolations());
            }
            catch (System.Exception)
            {
                // Failures from either the check or the violation fetch end here, and the timer is
                // still restarted below.
                MessageBox.Show("Failed to connect Elberix License Server.", "Connection failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            CheckerTimer.Start();
        }

        internal Task<IEnumerable<SharedLicenseViolation>> GetLicenseViolations()
        {
            return Task.Run(() =>
            {
                var licenseViolations = AdminSession.EnvironmentConfigurationSession.CheckLicense();

                return licenseViolations ?? Enumerable.Empty<SharedLicenseViolation>();
            });
        }

        public void ProvideSession(AdminSession adminSession)
        {
            // Stopping and starting resets the interval, so the first timed check on a new session
            // comes a full minute after it is provided.
            CheckerTimer.Stop();

            AdminSession = adminSession;

            CheckerTimer.Start();
        }

        public void SessionEnded(bool hard)
        {
            CheckerTimer.Stop();
            AdminSession = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            return true;
        }
    }
}
