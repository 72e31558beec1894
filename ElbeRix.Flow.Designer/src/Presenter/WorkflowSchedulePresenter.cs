/*
 * A thin presenter over the workflow admin session that reads and saves a server object's schedule
 * and starts a machine flow. The synchronous session calls are wrapped in Task.Run so that callers
 * can await them without blocking.
 */
namespace ElbeRix.Flow.Designer.Presenter
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;
    using ElbeRix.Flow.Client.Admin;
    using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
    using ElbeRix.Flow.Designer.Presenter.Interfaces;

    #endregion

    public class WorkflowSchedulePresenter : IWorkflowSchedulePresenter
    {
        #region Fields

        private readonly AdminSession adminSession;

        #endregion

        #region Constructors and Destructors

        public WorkflowSchedulePresenter(AdminSession adminSession)
        {
            this.adminSession = adminSession;
        }

        #endregion

        #region Public Methods and Operators

        public Task<SharedFlowServerObjectScheduleConfiguration> GetScheduleConfigurationAsync(
            Guid serverObjectIdentifier)
        {
            return Task.Run(() => { return this.adminSession.WorkflowAdminSession.GetScheduleConfiguration(serverObjectIdentifier); });
        }

        public Task<bool> SaveScheduleConfigurationAsync(SharedFlowServerObjectScheduleConfiguration config)
        {
            return Task.Run(() =>
            {
                // The stored configuration is read first so that its Status overwrites the
                // caller's, and saving a schedule leaves the stored status unchanged. Without a
                // stored configuration, the caller's status is saved as given.
                SharedFlowServerObjectScheduleConfiguration currentConfig = this.adminSession.WorkflowAdminSession.GetScheduleConfiguration(config.ServerObjectIdentifier);
                if (currentConfig != null)
                {
                    config.Status = currentConfig.Status;
                }

                return this.adminSession.WorkflowAdminSession.SaveScheduleConfiguration(config);
            });
        }

        public Task RunMachineFlowAsync(Guid serverObjectIdentifier, string machineUser)
        {
            // The session already offers an async call, so it is returned directly without
            // Task.Run.
            return this.adminSession.WorkflowAdminSession.RunMachineFlowAsync(serverObjectIdentifier, machineUser);
        }

        #endregion
    }
}
