using System;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    public partial class MonitoringTaskOverviewControl : System.Windows.Forms.UserControl, ISessionDependentObject
    {
        private MonitoringPresenter Presenter { get; set; }

        private MonitoringTaskDetailsControl DetailsControl { get; }

        private MonitoringTaskListControl ListControl { get; }

        public MonitoringTaskOverviewControl()
        {
            InitializeComponent();

            // The list and details start without a presenter; ProvideSession hands each session's
            // presenter to them as well.
            this.ListControl = new MonitoringTaskListControl(this.Presenter) { Dock = System.Windows.Forms.DockStyle.Fill };
            // A list reload clears the details panel. Selecting a row shows that task.
            this.ListControl.RefreshClicked += async () => { await DetailsControl.Reload(null); };
            
            this.ListControl.ShowDetailsClicked += async (obj) => { await DetailsControl.Reload(obj); };

            this.splitContainer.Panel1.Controls.Add(this.ListControl);

            this.DetailsControl = new MonitoringTaskDetailsControl(this.Presenter) { Dock = System.Windows.Forms.DockStyle.Fill };

            // Changing a task reloads the list, which in turn clears the details panel through
            // RefreshClicked.
            this.DetailsControl.TaskModifed += async () => await this.DetailsControl_TaskModifed();

            this.splitContainer.Panel2.Controls.Add(this.DetailsControl);

            // Registered once the list and details exist, so a session already running reaches them.
            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        private async System.Threading.Tasks.Task DetailsControl_TaskModifed()
        {
            if (this.ListControl != null)
            {
                await this.ListControl.Reload();
            }
        }

        public void ShowTasksByProcessId(string processId)
        {
            this.ListControl?.ShowTasksByProcessId(processId);
        }

        #region ISessionDependentObject

        public void ProvideSession(AdminSession adminSession)
        {
            // Each new session creates a new presenter for this control, the list and the details.
            // Ending the session drops it from all three.
            this.Presenter = this.ListControl.Presenter = this.DetailsControl.Presenter = new MonitoringPresenter(adminSession);
        }

        public void SessionEnded(bool hard)
        {
            this.Presenter = this.ListControl.Presenter = this.DetailsControl.Presenter = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            return true;
        }

        #endregion
    }
}
