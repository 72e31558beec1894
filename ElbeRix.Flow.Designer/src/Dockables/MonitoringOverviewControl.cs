/*
 * Hosts one child view at a time, swapping it in with ShowView, which clears the controls and adds
 * the requested view. The task overview is built up front. The application, help-request and
 * concurrent-session views are built on first request and reused afterwards. The admin session
 * arrives through ProvideSession after the constructor registers with the session handler, and
 * SessionEnded clears it. While no session is held, every Show method except the task overview
 * returns without changing the view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Controls.Monitoring.HelpRequests;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    /// <summary>
    /// The body of the monitoring area: one of four views at a time, the task overview, the
    /// monitored applications, the help requests and the concurrent sessions. Choosing the tasks
    /// of an application switches to the task overview and raises TaskOverviewActivated.
    /// </summary>
    public class MonitoringOverviewControl : UserControl, ISessionDependentObject
    {
        /// <summary>
        /// Created in the constructor and never replaced, so it can be shown without a session.
        /// </summary>
        private readonly MonitoringTaskOverviewControl taskOverview;
        private MonitoringApplicationDetail applicationOverview;
        private Control helpRequestsOverview;
        private DataGridView concurrentSessionsGrid;
        private AdminSession session;

        public event Action TaskOverviewActivated;

        public MonitoringOverviewControl()
        {
            taskOverview = new MonitoringTaskOverviewControl { Dock = DockStyle.Fill };
            // Registering lets the session handler pass the session in through ProvideSession and
            // report its end through SessionEnded.
            SessionHandler.Current.RegisterSessionDependentObject(this);
            ShowView(taskOverview);
        }

        public void ShowMonitoringTaskOverview()
        {
            ShowView(taskOverview);
        }

        public void ShowMonitoringApplicationOverview()
        {
            if (session == null)
            {
                return;
            }

            if (applicationOverview == null)
            {
                // Built once with the session held at that moment, and later calls reuse this
                // instance.
                applicationOverview = new MonitoringApplicationDetail(null, new MonitorApplicationPresenter(session)) { Dock = DockStyle.Fill };
                // Choosing an application's tasks swaps in the task overview, filters it by that
                // process id and only then notifies listeners.
                applicationOverview.ShowTasksByProcessIdClicked += processId =>
                {
                    ShowView(taskOverview);
                    taskOverview.ShowTasksByProcessId(processId);
                    TaskOverviewActivated?.Invoke();
                };
            }

            ShowView(applicationOverview);
        }

        public void ShowHelpRequestsOverview()
        {
            if (session == null)
            {
                return;
            }

            if (helpRequestsOverview == null)
            {
                // The list and details share one presenter. Selecting an item reloads the details,
                // clearing the selection resets them, and saving the details reloads the list.
                var presenter = new MonitoringPresenter(session);
                var list = new MonitoringHelpRequestListControl(presenter) { Dock = DockStyle.Fill };
                var details = new MonitoringHelpRequestDetailsControl(presenter) { Dock = DockStyle.Fill };
                list.HandleDetails += item => details.Reload(item as DesignerHelpRequest);
                list.ClearDetails += () => details.ResetLayout();
                details.ChangesSaved += async () => await list.ReloadHelpRequests();

                var split = new SplitContainer { Dock = DockStyle.Fill };
                split.Panel1.Controls.Add(list);
                split.Panel2.Controls.Add(details);
                helpRequestsOverview = split;
            }

            ShowView(helpRequestsOverview);
        }

        public async void ShowConcurrentSessionsOverview()
        {
            if (session == null)
            {
                return;
            }

            // The grid is built once with a single Login column, and its rows are replaced on each
            // visit.
            if (concurrentSessionsGrid == null)
            {
                concurrentSessionsGrid = new DataGridView
                {
                    Dock = DockStyle.Fill,
                    ReadOnly = true,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    RowHeadersVisible = false,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                    BackgroundColor = System.Drawing.Color.White
                };
                concurrentSessionsGrid.Columns.Add("Login", "Logged in user");
            }

            // The grid is shown before loading, so it appears at once with its previous rows until
            // the reload finishes.
            ShowView(concurrentSessionsGrid);
            await ReloadConcurrentSessions();
        }

        /// <summary>
        /// Reloads the list of monitored applications if it has been shown.
        /// </summary>
        public void RefreshApplicationMonitored()
        {
            // Does nothing until the application view has been created.
            applicationOverview?.RefreshMonitoredApps();
        }

        public void ProvideSession(AdminSession adminSession)
        {
            session = adminSession;
        }

        public void SessionEnded(bool hard)
        {
            session = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            // Nothing here holds up unloading the session.
            return true;
        }

        private async Task ReloadConcurrentSessions()
        {
            try
            {
                // Each reload makes a new presenter from the current session. If the fetch fails,
                // the message box reports it and the grid keeps its old rows, because Clear has
                // not run yet.
                var sessions = await new MonitoringPresenter(session).GetConcurrentSessions();
                concurrentSessionsGrid.Rows.Clear();
                // Rows are listed in login order.
                foreach (var concurrentSession in sessions.OrderBy(s => s.Login))
                {
                    concurrentSessionsGrid.Rows.Add(concurrentSession.Login);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Load concurrent sessions exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowView(Control view)
        {
            // Skips the swap when the view is already the only child.
            if (Controls.Count == 1 && Controls[0] == view)
            {
                return;
            }

            // Clear removes the old view without disposing it, so the views cached in the fields
            // can be shown again.
            Controls.Clear();
            Controls.Add(view);
        }
    }
}
