/*
 * Runs the designer as a Windows Forms application bound to one sitting key, reached either
 * through Connect, which restores a server session, or through a constructor given an existing
 * admin session. Both paths open a named-pipe service host whose address embeds the sitting key
 * and hand it OnKeepAlive as a callback. After Connect registers with the launcher, a timer checks
 * every 30 seconds whether a keep-alive arrived and, if not, asks the launcher to restore the
 * session. OnCreateMainForm reads the session and the workflow id that Connect sets, so Connect
 * must finish first on that path. Closing, logout and crashes are reported to the launcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Communication;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Communication;
using Elberix.Flow.Studio.Common.Presenter;
using Timer = System.Threading.Timer;
using UnhandledExceptionEventArgs = Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs;

namespace ElbeRix.Flow.Designer
{
    internal class ApplicationController : WindowsFormsApplicationBase
    {
        private readonly MainForm flowMainForm;

        /// <summary>
        /// Server info handed to the crash report; null until a session is known.
        /// </summary>
        private SharedServerInfo latestServerInfoOrNull;

        private readonly LoginService loginService;
        private AdminSession adminSession;
        private StudioServiceHost host;
        /// <summary>
        /// Identifies this sitting in every launcher call and forms the last segment of the pipe
        /// address.
        /// </summary>
        private readonly Guid sittingKey;
        /// <summary>
        /// Workflow id returned by launcher registration; when set, OnCreateMainForm opens it after
        /// the form is shown.
        /// </summary>
        private Guid? startingWorkflowId;
        /// <summary>
        /// Set true by registration and by each keep-alive; every timer tick clears it, so one
        /// keep-alive covers one interval.
        /// </summary>
        private bool launcherKeepAlive;
        /// <summary>
        /// Guards launcherKeepAlive between the timer's thread-pool thread and the host's
        /// keep-alive callback.
        /// </summary>
        private readonly ReaderWriterLockSlim keepAliveLock = new ReaderWriterLockSlim();
        private const int SERVER_CLIENT_INTERVAL = 3600000;
        /// <summary>
        /// Used as the System.Threading.Timer period in milliseconds, so ticks come every 30
        /// seconds.
        /// </summary>
        private const int LAUNCHER_CHECKUP_INTERVAL = 30000;
        private Timer launcherConnectionTimer;
        private readonly string serverUrl;

        /// <summary>
        /// Connect path: only the key and server URL are stored here; session, host, launcher
        /// registration and timer are all set up later by Connect.
        /// </summary>
        public ApplicationController(Guid sittingKey, string serverUrl)
        {

            UnhandledException += OnUnhandledException;
            this.sittingKey = sittingKey;
            this.serverUrl = serverUrl;
            IsSingleInstance = false;
            loginService = new LoginService(new DesignerClientProvider(LoginCommon.GetDeviceId(), LoginCommon.GetDeviceName(), SERVER_CLIENT_INTERVAL));
        }

        /// <summary>
        /// Existing-session path: the host is opened at once, but no launcher registration or
        /// keep-alive timer is started and serverUrl stays null.
        /// </summary>
        public ApplicationController(AdminSession session)
        {
            UnhandledException += OnUnhandledException;
            sittingKey = session.FlowSession.SittingKey;
            adminSession = session;
            IsSingleInstance = false;
            loginService = new LoginService(new DesignerClientProvider(LoginCommon.GetDeviceId(), LoginCommon.GetDeviceName(), SERVER_CLIENT_INTERVAL));
            latestServerInfoOrNull = adminSession.FlowSession.FlowServerContact.ServerInfo;
            host = new StudioServiceHost(adminSession
                , flowMainForm, OnKeepAlive
                , new Uri($"net.pipe://localhost/ElberixFlowStudio/{sittingKey}"));
            host.Open();
        }

        /// <summary>
        /// If no keep-alive arrived since the last tick, asks the launcher to restore the session
        /// with the server URL, login and assembly version. The finally block runs after the early
        /// return too, so the flag is cleared on every tick.
        /// </summary>
        private void LauncherConnectionTimerOnTick(object objectState)
        {
            try
            {
                // Upgradeable mode lets this thread take the write lock in finally without
                // releasing its read first.
                keepAliveLock.EnterUpgradeableReadLock();
                if (launcherKeepAlive == true) // First look to prevent obtaining write locks 
                    return;

                var client = new LauncherClient();
                client.Restore(sittingKey, serverUrl, adminSession.FlowSession.Login,
                    AssemblyUtil.GetAssemblyVersion(GetType()));
            }
            catch
            {
                // Ignore existing session
            }
            finally
            {
                keepAliveLock.EnterWriteLock();
                launcherKeepAlive = false;
                keepAliveLock.ExitWriteLock();
                keepAliveLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Host callback: marks the launcher as alive so the next tick skips the restore.
        /// </summary>
        private void OnKeepAlive()
        {
            keepAliveLock.EnterWriteLock();
            launcherKeepAlive = true;
            keepAliveLock.ExitWriteLock();
        }

        protected override void OnCreateMainForm()
        {
            // A disposed form is only logged: MainForm stays unassigned and nothing is shown.
            if (flowMainForm.IsDisposed || flowMainForm.Disposing)
            {
                Logger.Log("[MainForm] Failed to show MainForm, object was disposed!");
                return;
            }
            flowMainForm.WindowState = FormWindowState.Maximized;
            // Assigning MainForm lets the application framework shut down when this form closes.
            MainForm = flowMainForm;
            flowMainForm.Closing += FlowMainFormOnClosing;
            flowMainForm.ShowLogin += FlowMainFormOnLogout;
            flowMainForm.Show();
            if (startingWorkflowId != null)
            {
                host.Instance.OpenWorkflow(startingWorkflowId.Value);
            }

            flowMainForm.RemoveOldTreasures(adminSession.FlowSession.SittingKey);
        }

        /// <summary>
        /// Shows the crash report, then tells the launcher this sitting crashed; a failure of that
        /// call is ignored so the application still exits once the dialog closes.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            using (StudioCrashReportForm report = new StudioCrashReportForm())
            {
                report.Bind(latestServerInfoOrNull, unhandledExceptionEventArgs.Exception);
                report.ShowDialog();
                try
                {
                    var client = new LauncherClient();
                    client.Crashed(sittingKey);
                }
                catch (Exception)
                {
                    // Ignored
                }
            }
            unhandledExceptionEventArgs.ExitApplication = true;
        }

        /// <summary>
        /// Restores the session for the sitting key, opens the pipe host, registers with the
        /// launcher and starts the timer. On any failure it logs, reports StartupFailed if the
        /// launcher client already exists, and rethrows.
        /// </summary>
        internal async Task Connect()
        {
            LauncherClient client = null;
            try
            {
                var fc = await loginService.ConnectToServer(serverUrl);
                adminSession = new AdminSession(fc.RestoreSession(sittingKey.ToString()));

                latestServerInfoOrNull = adminSession.FlowSession.FlowServerContact.ServerInfo;

                Logger.Log(
                    $"[Application_Controller_Connect] Creating service host on url: net.pipe://localhost/ElberixFlowStudio/{sittingKey}");
                host = new StudioServiceHost(adminSession
                    , flowMainForm, OnKeepAlive
                    , new Uri($"net.pipe://localhost/ElberixFlowStudio/{sittingKey}"));

                host.Faulted += (e, s) => { Logger.Log("[Application_Controller_Connect] Enter faulted state"); };
                host.Open();

                Logger.Log("[Application_Controller_Connect] Creating launcher client");
                client = new LauncherClient();
                Logger.Log($"[Application_Controller_Connect] Register {sittingKey}");
                var response = client.Register(sittingKey);
                // A null response sends control to the catch block, which reports the failure to
                // the launcher.
                if (response == null)
                    throw new InvalidOperationException("Session not found");

                // Counts registration as a keep-alive, because the timer's first tick fires
                // immediately (due time 0) and would otherwise request a restore.
                launcherKeepAlive = true;
                startingWorkflowId = response.WorkflowId;
                launcherConnectionTimer = new Timer(LauncherConnectionTimerOnTick, null, 0, LAUNCHER_CHECKUP_INTERVAL);
                client.HideSplash();
            }
            catch (Exception e)
            {
                Logger.Log($"[Application_Controller_Connect] Exception {e}");
                client?.StartupFailed(sittingKey, e.Message);
                throw;
            }
        }

        /// <summary>
        /// The form's logout flag decides whether the launcher hears Logout or Close; launcher
        /// errors are swallowed and closing is not cancelled.
        /// </summary>
        private void FlowMainFormOnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            try
            {
                var client = new LauncherClient();
                if (flowMainForm.logout)
                    client.Logout(sittingKey);
                else
                    client.Close(sittingKey);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the form's pre-close step, then closes through Invoke so Close runs on the form's
        /// UI thread even if the event was raised on another thread.
        /// </summary>
        private void FlowMainFormOnLogout(object sender, EventArgs e)
        {
            flowMainForm.BeforeFormClose();
            MainForm.Invoke((Action)(() =>
            {
                MainForm.Close();
            }));
        }
    }
}
