/*
 * WCF service hosted inside the designer that lets another process bring the main window forward,
 * open a workflow by id and send heartbeats. StudioServiceHost attaches a
 * StudioServiceInstanceProvider to every contract, and that provider builds the StudioService from
 * the session, form and keep-alive callback given to the host. Window work is queued onto the
 * form's UI thread with BeginInvoke, while workflow lookups run on background threads.
 */
using System.ServiceModel;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Framework.WinForms;
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows.Forms;
using System.ComponentModel;
using Elberix.Flow.Studio.Common.Communication;

namespace ElbeRix.Flow.Designer.Communication
{
    /// <summary>
    /// A single service object handles every call, so its fields are shared across all requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StudioService : IStudioService
    {
        private readonly MainForm form;
        private readonly Action onKeepAlive;
        private readonly AdminSession session;

        public StudioService(AdminSession session, MainForm form, Action onKeepAlive)
        {
            this.session = session;
            this.form = form;
            this.onKeepAlive = onKeepAlive;
        }
        public void BringToFront()
        {
            // Service calls arrive off the UI thread, so the restore and focus steps are queued
            // onto the form's thread, and this method returns without waiting for them.
            this.form.BeginInvoke(new Action(() =>
            {
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }
                form.FocusForm();
            }));
        }

        private bool CheckThief()
        {
            // Shows the message box on the calling thread and returns false, which stops both
            // OpenWorkflow paths before any server lookup.
            if (ThiefForm.IsThiefActive)
            {
                MessageBox.Show("Cannot open worfklow with Thief active. Please take back session or sign in as different user and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }

        async private void OpenWorkflow(SharedFlowServerObjectVersion version, Guid workflowId)
        {
            if (!CheckThief())
            {
                return;
            }
            var name = session.WorkflowAdminSession.GetWorkflowName(workflowId);
            // The name lookup above runs synchronously, but the workflow data is fetched on the
            // thread pool and handed to ShowWorkflow as a task that may not have finished yet.
            var wfData = System.Threading.Tasks.Task.Run(()=> session.WorkflowAdminSession.GetWorkflowData(version));
            await form.ShowWorkflow(new OpenObjectEventArgs(version.ServerObjectIdentifier, version.VersionIdentifier, name, version.VersionNumber, wfData));
        }
        public void OpenWorkflow(Guid workflowId, bool forceRefresh)
        {
            if (!CheckThief())
            {
                return;
            }
            // Written by the background delegate and read only in its completion callback, which
            // runs after the delegate has finished.
            var refreshNeeded = false;
            // Delegate BeginInvoke runs this body on a thread-pool thread, a feature .NET
            // Framework supports, so the service call returns before the lookup completes.
            new Action(() =>
            {
                var wfData = session.WorkflowAdminSession.GetLatestVersionOrNull(workflowId);
                // A known version is opened right away, on the UI thread.
                if(wfData != null)
                {
                    form.BeginInvoke(new Action(() => OpenWorkflow(wfData, workflowId)));
                    return;
                }
                var schedulledRefresh = form.IsServerContentRefreshing;
                // When no version is known yet, a callback is queued through the form's
                // server-content-loaded hook; it checks again on the UI thread and opens the
                // workflow only if a version now exists.
                form.OnServerContentLoadedEnqueue(new Action(() =>
                {
                    form.BeginInvoke(new Action(() =>
                    {
                        var latestVersion = session.WorkflowAdminSession.GetLatestVersionOrNull(workflowId);
                        if(latestVersion != null)
                            OpenWorkflow(latestVersion, workflowId);
                    }));
                }));
                refreshNeeded = true;

            }).BeginInvoke(new AsyncCallback((asyncResult)=> {
                // A refresh starts only when the caller asked for one and no version was found.
                // For example, forceRefresh true with an unknown id starts
                // RefreshServerContentAsync, but a workflow that was found never triggers a
                // refresh.
                if(forceRefresh && refreshNeeded)
                    form.RefreshServerContentAsync();
            }), this);

        }

        public void HeartBeat()
        {
            onKeepAlive.Invoke();
        }
    }

    /// <summary>
    /// ServiceHost for StudioService that hands its constructor arguments to a
    /// StudioServiceInstanceProvider, registered as a behavior on each implemented contract.
    /// </summary>
    public class StudioServiceHost : ServiceHost
    {
        private readonly StudioServiceInstanceProvider provider;

        public StudioServiceHost(AdminSession session, MainForm form, Action onKeepAlive, params Uri[] baseAddress) : base(typeof(StudioService), baseAddress)
        {
            provider = new StudioServiceInstanceProvider(session, form, onKeepAlive);

            // Registering the provider as a contract behavior makes WCF call its
            // ApplyDispatchBehavior when the host opens, which is where instance providers are
            // installed.
            foreach (var contractDescription in ImplementedContracts.Values)
            {
                contractDescription.Behaviors.Add(provider);
            }
        }

        /// <summary>
        /// Returns the StudioService held by the host's own provider, creating it on first access.
        /// </summary>
        internal IStudioService Instance => provider.GetInstance() as StudioService;
    }

    public class StudioServiceInstanceProvider : IInstanceProvider, IContractBehavior
    {
        private IStudioService service;
        private readonly MainForm form;
        private readonly AdminSession session;
        private readonly Action onKeepAlive;

        public StudioServiceInstanceProvider(AdminSession session, MainForm form, Action onKeepAlive)
        {
            this.form = form;
            this.onKeepAlive = onKeepAlive;
            this.session = session;
        }

        public object GetInstance()
        {
            // Lazily creates one StudioService and keeps it; because ReleaseInstance does nothing,
            // the same object serves every later request through this provider.
            return service ?? (service = new StudioService(session, form, onKeepAlive));
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return GetInstance();
        }

        public object GetInstance(InstanceContext instanceContext, System.ServiceModel.Channels.Message message)
        {
            return GetInstance(instanceContext);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            foreach (EndpointDispatcher ed in dispatchRuntime.ChannelDispatcher.Endpoints)
            {
                // Each endpoint dispatcher gets a new provider built from the same session, form
                // and callback, and that provider creates its own StudioService on first request.
                ed.DispatchRuntime.InstanceProvider = new StudioServiceInstanceProvider(session, form, onKeepAlive);
            }
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }
    }
}
