/*
 * Shows one help request in a property grid and lets the user cancel it, mark it in progress, send
 * it back or edit its variables, with each server call going through the MonitoringPresenter and
 * awaited under the ProgressService. The owner calls Reload with a DesignerHelpRequest. Reload
 * stores it together with its shared form, enables the buttons that fit its status, and installs a
 * grid adapter that turns chosen properties into read-only text boxes. ResetLayout returns the
 * control to the no-selection state with every action disabled, so the handlers only become
 * reachable after Reload has filled DesignerHelpRequest and SharedHelpRequest. Editing variables
 * unpacks the stored execution data and opens a form; applying repacks the edited values, sets the
 * status to InProgress, saves and reloads. ChangesSaved tells the owner to refresh after an
 * action.
 */
using Elberix.Flow.Studio.Common;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Client.Runtime;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.DotNet.Storage;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Monitoring.HelpRequests
{
    public partial class MonitoringHelpRequestDetailsControl : UserControl
    {
        /// <summary>
        /// Wraps each presenter task awaited by the async handlers and hands back that task's
        /// result, for example the bool from a save or the list from GetHelpRequests.
        /// </summary>
        private readonly ProgressService _progressService;

        /// <summary>
        /// InitializeComponent must run first, because every later line sets properties or events
        /// on the buttons it creates.
        /// </summary>
        public MonitoringHelpRequestDetailsControl(MonitoringPresenter presenter)
        {
            InitializeComponent();

            Presenter = presenter;

            _progressService = new ProgressService(this);

            // For now this button stays hidden until its function is done
            helpRequestRetryButton.Visible = false;

            // The cancel button gets its own design, and the other four share the common button
            // design.
            helpRequestEditVariablesButton.Design = CommonDesigns.ButtonDesign;
            helpRequestResolveButton.Design = CommonDesigns.ButtonDesign;
            helpRequestRetryButton.Design = CommonDesigns.ButtonDesign;
            helpRequestCancelButton.Design = CommonDesigns.CancelButtonDesign;
            helpRequestInProgressButton.Design = CommonDesigns.ButtonDesign;

            helpRequestEditVariablesButton.Click += HelpRequestEditVariablesButton_Click;
            // Click expects a void handler, so each Task-returning handler is wrapped in an async
            // lambda; awaiting on the WinForms UI thread brings each continuation, with its
            // message boxes and Reload, back to that thread.
            helpRequestResolveButton.Click += async (sender, args) => await HelpRequestResolveButton_Click();
            helpRequestCancelButton.Click += async (sender, args) => await HelpRequestCancelButton_Click();
            helpRequestInProgressButton.Click += async (sender, args) => await HelpRequestInProgressButton_Click();
            helpRequestRetryButton.Click += async (sender, args) => await HelpRequestRetryButton_Click();

            // Starts in the empty state: every action is disabled until Reload supplies a request.
            ResetLayout();
        }

        /// <summary>
        /// Shows the cancel, edit, resolve and in-progress buttons but disables all five actions,
        /// then clears the grid and shows the no-selection label. Retry's visibility is not touched
        /// here, so the constructor's hiding of it persists across resets.
        /// </summary>
        public void ResetLayout()
        {
            helpRequestCancelButton.Visible = true;
            helpRequestEditVariablesButton.Visible = true;
            helpRequestResolveButton.Visible = true;
            helpRequestInProgressButton.Visible = true;

            helpRequestCancelButton.Enabled = false;
            helpRequestEditVariablesButton.Enabled = false;
            helpRequestResolveButton.Enabled = false;
            helpRequestInProgressButton.Enabled = false;
            helpRequestRetryButton.Enabled = false;

            // A null adapter leaves the grid with no properties until Reload assigns a new one.
            helpRequestPropertyGrid.PropertyGridAdapter = null;
            noItemSelectedLabel.Visible = true;
        }

        /// <summary>
        /// Builds a packing context that can read the stored execution, unpacks it, and opens a
        /// modeless form for editing its values. Unlike OnHelpRequestApply, this context uses a
        /// ClientTreasurer over a file-backed LocalVault plus a StudioTreasureDownloader, scoped to
        /// the help request's ProcessIdentity.
        /// </summary>
        private void HelpRequestEditVariablesButton_Click(object sender, EventArgs e)
        {
            IPackingKit packingKit = Presenter.AdminSession.FlowSession.FlowClient.ClientContext;
            // The vault folder is separate for each session, for example
            // <ApplicationData>\ElbeRix\Studio\Treasures\<SittingKey>.
            var rootDirectoryPath = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\ElbeRix\Studio\Treasures\{Presenter.AdminSession.FlowSession.SittingKey}";
            var context = packingKit.CreatePackingContext();
            var treasurer =
                new ClientTreasurer(
                    new LocalVault(
                        new PersistentStorage(new FileStore(rootDirectoryPath), false),
                        Presenter.AdminSession.FlowSession.FlowClient.Serializer),
                                    new StudioTreasureDownloader(Presenter.AdminSession.FlowSession),
                    DesignerHelpRequest.ProcessIdentity);

            // Each service is pushed onto the context under its interface type before
            // ReadAndUnpack, so it is in the context when the data is read.
            context.Push<Flow.Engine.Runtime.Data.ITreasurer>(treasurer);
            context.Push<IPackingKit>(packingKit);
            context.Push<Flow.Engine.Runtime.Data.SQLite.Platform.ISQLitePlatform>(new StudioSQLitePlatform());
            context.Push<Flow.Engine.IWorkflowSupplier>(new RuntimeSession(Presenter.AdminSession.FlowSession));

            try
            {
                // The execution is kept as a string in DeliverableExecution.Data. Any exception
                // while reading it, converting its values or building the form ends in the error
                // box, and no form opens.
                var deliverableExecution =
                    context.ReadAndUnpack<Flow.Engine.Runtime.DeliverableWorkflowExecution>(
                        new StringReader(DesignerHelpRequest.DeliverableExecution.Data));

                // The form gets the shared request, the execution's Trinkets as named items, and
                // OnHelpRequestApply as the callback that receives a request and the edited named
                // trinkets.
                var editVariablesForm = new HelpRequestEditVariablesForm(SharedHelpRequest, deliverableExecution.Trinkets.ToNamedTrinkets(), OnHelpRequestApply);
                editVariablesForm.Show();
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to read workflow data. Please contact administrator", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
        }

        /// <summary>
        /// Asks for confirmation, then runs Presenter.TakeOverHelpRequest. A false result shows an
        /// error and returns without raising ChangesSaved. On success it raises ChangesSaved,
        /// fetches the current help requests and reloads the matching one, so the buttons follow
        /// its new status.
        /// </summary>
        private async Task HelpRequestResolveButton_Click()
        {
            var result = MessageBox.Show("Help request will be now send back to the sender. Continue?", "Send back help request", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result != DialogResult.Yes)
                return;

            var taskResult = await _progressService.ExecuteWithProgress(Presenter.TakeOverHelpRequest(SharedHelpRequest));
            if (!taskResult)
            {
                MessageBox.Show("An error occured while sending back help request. Please check logs for more details. ", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            ChangesSaved?.Invoke();

            var helpRequest = await _progressService.ExecuteWithProgress(Presenter.GetHelpRequests());
            // An entry matches only when both Id and HandoverId agree, so two entries with the
            // same Id but different handovers stay apart. No match gives null, and more than one
            // match makes SingleOrDefault throw.
            var helpRequestViewModel = helpRequest.SingleOrDefault(x => x.Id == DesignerHelpRequest.Id && x.HandoverId == DesignerHelpRequest.HandoverIdentity);

            // can happend that item was already deleted if another user in real time canceled it.
            if (helpRequestViewModel != null)
            {
                // The fetched view model is turned back into a DesignerHelpRequest, so Reload
                // recomputes the enabled buttons and rebuilds the grid.
                Reload(DesignerHelpRequest.FromShared(helpRequestViewModel));
            }
        }

        /// <summary>
        /// Deletes the current request after a Yes and raises ChangesSaved once the awaited call
        /// returns, whatever value it produced. The control itself is not reset here; that is left
        /// to the owner's handling of ChangesSaved.
        /// </summary>
        private async Task HelpRequestCancelButton_Click()
        {
            var result = MessageBox.Show("Are you sure you want to cancel selected help request? This cannot be undone!", "Cancel help request", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result != DialogResult.Yes)
                return;

            await _progressService.ExecuteWithProgress(Presenter.DeleteHelpRequestAsync(SharedHelpRequest));
            ChangesSaved?.Invoke();
        }
        
        /// <summary>
        /// Sets the status to in progress without touching the stored variables, and only after a
        /// Yes. There is no Reload here, so the buttons keep reflecting the old status until the
        /// owner reloads the control.
        /// </summary>
        private async Task HelpRequestInProgressButton_Click()
        {
            var result = MessageBox.Show("Are you sure you want to set the status to \"In progress\" without changing the variables?", "Change status", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
                return;

            await _progressService.ExecuteWithProgress(Presenter.SetHelpRequestInProgressAsync(SharedHelpRequest));
            ChangesSaved?.Invoke();
        }

        private async Task HelpRequestRetryButton_Click()
        {
            MessageBox.Show("This function will be implemented in the future. ", "Not implemented yet", MessageBoxButtons.OK);

            await _progressService.ExecuteWithProgress(Task.Delay(1));
            ChangesSaved?.Invoke();
        }

        /// <summary>
        /// Shows the given request. The SharedHelpRequest derived here is what every action handler
        /// sends to the presenter, while DesignerHelpRequest feeds the grid and the packed
        /// execution data.
        /// </summary>
        public void Reload(DesignerHelpRequest helpRequest)
        {
            noItemSelectedLabel.Visible = false;

            DesignerHelpRequest = helpRequest;
            SharedHelpRequest = DesignerHelpRequest.ToShared();

            // Resolve and edit-variables share one rule: they are disabled for WaitingForAnalysis,
            // HandedOverToUser, SendBack, ForwardfedToUser and AnsweredByAnalyst, and enabled for
            // any other status, InProgress included.
            helpRequestResolveButton.Enabled = SharedHelpRequest.Status != SharedHelpRequestStatus.WaitingForAnalysis &&
                                               SharedHelpRequest.Status != SharedHelpRequestStatus.HandedOverToUser && 
                                               SharedHelpRequest.Status != SharedHelpRequestStatus.SendBack &&
                                               SharedHelpRequest.Status != SharedHelpRequestStatus.ForwardfedToUser &&
                                               SharedHelpRequest.Status != SharedHelpRequestStatus.AnsweredByAnalyst;
            helpRequestEditVariablesButton.Enabled = SharedHelpRequest.Status != SharedHelpRequestStatus.WaitingForAnalysis &&
                                                     SharedHelpRequest.Status != SharedHelpRequestStatus.HandedOverToUser && 
                                                     SharedHelpRequest.Status != SharedHelpRequestStatus.SendBack && 
                                                     SharedHelpRequest.Status != SharedHelpRequestStatus.ForwardfedToUser && 
                                                     SharedHelpRequest.Status != SharedHelpRequestStatus.AnsweredByAnalyst;
            // Cancel is disabled only for HandedOverToUser, SendBack and ForwardfedToUser, so a
            // request that is WaitingForAnalysis or AnsweredByAnalyst can still be cancelled.
            helpRequestCancelButton.Enabled = SharedHelpRequest.Status != SharedHelpRequestStatus.HandedOverToUser && 
                                              SharedHelpRequest.Status != SharedHelpRequestStatus.SendBack && 
                                              SharedHelpRequest.Status != SharedHelpRequestStatus.ForwardfedToUser;
            // Uses the same exclusions as resolve plus InProgress itself, so a request already in
            // progress cannot be set to that status again.
            helpRequestInProgressButton.Enabled = SharedHelpRequest.Status != SharedHelpRequestStatus.InProgress && 
                                                  SharedHelpRequest.Status != SharedHelpRequestStatus.WaitingForAnalysis && 
                                                  SharedHelpRequest.Status != SharedHelpRequestStatus.HandedOverToUser && 
                                                  SharedHelpRequest.Status != SharedHelpRequestStatus.SendBack && 
                                                  SharedHelpRequest.Status != SharedHelpRequestStatus.ForwardfedToUser && 
                                                  SharedHelpRequest.Status != SharedHelpRequestStatus.AnsweredByAnalyst;
            helpRequestRetryButton.Enabled = SharedHelpRequest.Status != SharedHelpRequestStatus.HandedOverToUser && 
                                             SharedHelpRequest.Status != SharedHelpRequestStatus.SendBack && 
                                             SharedHelpRequest.Status != SharedHelpRequestStatus.ForwardfedToUser && 
                                             SharedHelpRequest.Status != SharedHelpRequestStatus.AnsweredByAnalyst;

            // Carries state from the RequestComment case to the ResponseComment case of the
            // display handler. It records whether the request comment grew the grid, so a response
            // comment without growth does not shrink the grid back.
            var sizeChanged = false;
            // Starts each load from the designer height of 282, so growth added for an earlier
            // request does not pile up; the comment cases below then add any Shift on top.
            helpRequestPropertyGrid.Height = 282; // remove resizing when selecting diferent command without size changes 
            // The adapter shows DesignerHelpRequest's properties by reflection, except the ones
            // added to IgnoreProperties.
            var adapter = new ReflectingPropertyGridAdapter(DesignerHelpRequest);

            // Hides the packed execution data, language, workflow reference and the identity
            // values from the grid. Properties are matched by name strings, so renaming one on
            // DesignerHelpRequest means updating it here too.
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("DeliverableExecution"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("LanguageCode"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("Workflow"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("WorkflowVersion"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("ExecutionIdentity"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("ProcessIdentity"));
            adapter.IgnoreProperties.Add(typeof(DesignerHelpRequest).GetProperty("HandoverIdentity"));

            // Runs as each property is about to be displayed. Matching names get a disabled
            // TextBoxContainer holding the value, which makes those fields read-only, and
            // unmatched names keep whatever control the adapter supplies. Layout of this control
            // is suspended around each swap.
            adapter.BeforeDisplayProperty += (s, e) =>
                                             {
                                                 SuspendLayout();
                                                 switch (e.PropertyInfo.Name)
                                                 {
                                                     case "Id":
                                                         var idTextBoxContainer = new TextBoxContainer();
                                                         idTextBoxContainer.TextBox.Enabled = false;
                                                         idTextBoxContainer.TextBox.Text = DesignerHelpRequest.Id;
                                                         e.Control = idTextBoxContainer;
                                                         break;

                                                     case "Login":
                                                         var loginTextBoxContainer = new TextBoxContainer();
                                                         loginTextBoxContainer.TextBox.Enabled = false;
                                                         loginTextBoxContainer.TextBox.Text = DesignerHelpRequest.Login;
                                                         e.Control = loginTextBoxContainer;
                                                         break;

                                                     case "TimeStamp":
                                                         var timestampTextBoxContainer = new TextBoxContainer();
                                                         timestampTextBoxContainer.TextBox.Enabled = false;
                                                         // "g" is the current culture's short date plus short
                                                         // time pattern, so seconds are not shown.
                                                         timestampTextBoxContainer.TextBox.Text = DesignerHelpRequest.TimeStamp.ToString("g");
                                                         e.Control = timestampTextBoxContainer;
                                                         break;

                                                     case "WorkflowName":
                                                         var workflowNameTextBoxContainer = new TextBoxContainer();
                                                         workflowNameTextBoxContainer.TextBox.Enabled = false;
                                                         workflowNameTextBoxContainer.TextBox.Text = DesignerHelpRequest.WorkflowName;
                                                         e.Control = workflowNameTextBoxContainer;
                                                         break;

                                                     case "Status":
                                                         var statusTextBoxContainer = new TextBoxContainer();
                                                         statusTextBoxContainer.TextBox.Enabled = false;
                                                         statusTextBoxContainer.TextBox.Text = DesignerHelpRequest.Status.ToString();
                                                         e.Control = statusTextBoxContainer;
                                                         break;

                                                     case "RequestComment":
                                                         // Unlike the single-line fields, this container is
                                                         // left enabled. Its Shift is the extra height its
                                                         // text needs. For example, a Shift of 40 grows the
                                                         // grid from 282 to 322 and sets sizeChanged.
                                                         var requestCommentTextBoxContainer = new MultilineTextBoxContainer
                                                                                              {
                                                                                                  Text = DesignerHelpRequest.RequestComment
                                                                                              };

                                                         if (requestCommentTextBoxContainer.Shift != 0)
                                                         {
                                                             helpRequestPropertyGrid.Height += requestCommentTextBoxContainer.Shift;
                                                             sizeChanged = true;
                                                         }
                                                         else
                                                         {
                                                             helpRequestPropertyGrid.Height = 282;
                                                         }

                                                         e.Control = requestCommentTextBoxContainer;
                                                         break;

                                                     case "ResponseComment":
                                                         var responseCommentTextBoxContainer = new MultilineTextBoxContainer
                                                                                               {
                                                                                                   Text = DesignerHelpRequest.ResponseComment
                                                                                               };

                                                         // A nonzero response Shift is added on top of any
                                                         // request growth: 282 + 40 + 30 gives 342. With a
                                                         // zero Shift the height is reset only if the request
                                                         // comment did not already grow it.
                                                         if (responseCommentTextBoxContainer.Shift != 0)
                                                         {
                                                             helpRequestPropertyGrid.Height += responseCommentTextBoxContainer.Shift;
                                                         }
                                                         else if (!sizeChanged)
                                                         {
                                                             helpRequestPropertyGrid.Height = 282;
                                                         }

                                                         e.Control = responseCommentTextBoxContainer;
                                                         break;

                                                     case "ErrorMessage":
                                                         var errorMessageTextBoxContainer = new TextBoxContainer();
                                                         errorMessageTextBoxContainer.TextBox.Enabled = false;
                                                         errorMessageTextBoxContainer.TextBox.Text = DesignerHelpRequest.ErrorMessage;
                                                         e.Control = errorMessageTextBoxContainer;
                                                         break;

                                                     case "InstanceName":
                                                         var instanceNameTextBoxContainer = new TextBoxContainer();
                                                         instanceNameTextBoxContainer.TextBox.Enabled = false;
                                                         instanceNameTextBoxContainer.TextBox.Text = DesignerHelpRequest.InstanceName;
                                                         e.Control = instanceNameTextBoxContainer;
                                                         break;

                                                     case "TransactionName":
                                                         var transactionNameTextBoxContainer = new TextBoxContainer();
                                                         transactionNameTextBoxContainer.TextBox.Enabled = false;
                                                         transactionNameTextBoxContainer.TextBox.Text = DesignerHelpRequest.TransactionName;
                                                         e.Control = transactionNameTextBoxContainer;
                                                         break;
                                                 }

                                                 ResumeLayout();
                                             };

            // The display handler is attached before the adapter is handed to the grid, so it is
            // in place whenever the grid displays the properties.
            helpRequestPropertyGrid.PropertyGridAdapter = adapter;
            // Both helper calls use the key "DesignerHelpRequest"; the width that is read and the
            // resize hookup refer to the same stored entry only while the two strings match.
            helpRequestPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth("DesignerHelpRequest"));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents("DesignerHelpRequest", helpRequestPropertyGrid);
        }

        /// <summary>
        /// Callback from the edit form. It unpacks the original execution from DesignerHelpRequest,
        /// swaps its values for the edited items, and repacks them into the request it was given.
        /// It then sets InProgress and saves. An in-memory treasurer is enough here because the
        /// data is only repacked. The method is async void, so an exception thrown here is not
        /// returned to the form.
        /// </summary>
        private async void OnHelpRequestApply(SharedHelpRequest request, IEnumerable<Flow.Engine.Runtime.Data.NamedTrinket> items)
        {
            var packingKit = (IPackingKit)Presenter.AdminSession.FlowSession.FlowClient.ClientContext;
            var context = packingKit.CreatePackingContext();
            context.Push<Flow.Engine.Runtime.Data.ITreasurer>(new Flow.Engine.Runtime.Data.InMemoryTreasurer());
            context.Push<IPackingKit>(packingKit);
            context.Push<Flow.Engine.Runtime.Data.SQLite.Platform.ISQLitePlatform>(new StudioSQLitePlatform());
            context.Push<Flow.Engine.IWorkflowSupplier>(new RuntimeSession(Presenter.AdminSession.FlowSession));

            var deliverableExecution =
                context.ReadAndUnpack<Flow.Engine.Runtime.DeliverableWorkflowExecution>(
                    new StringReader(DesignerHelpRequest.DeliverableExecution.Data));

            // The edited items are keyed by Name, and ToDictionary throws ArgumentException if two
            // items share a name.
            var trinkets = Flow.Engine.Runtime.TrinketDictionary.FromDictionary(items.ToDictionary(trinket => trinket.Name, trinket => trinket.Trinket));
            deliverableExecution.Trinkets = trinkets;
            var packedExecution = context.PackAndWrite(deliverableExecution);

            // Changes the passed request in place, so the save and the reload below both use the
            // repacked data and the new status.
            request.DeliverableExecution.Data = packedExecution;
            request.Status = SharedHelpRequestStatus.InProgress;

            var taskResult = await _progressService.ExecuteWithProgress(Presenter.SaveHelpRequestAsync(request));
            // On failure an error is shown and the method returns before ChangesSaved or Reload,
            // so the control keeps showing the previous state.
            if (!taskResult)
            {
                MessageBox.Show("An error occured while saving help request. Please check logs for more details. ", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            ChangesSaved?.Invoke();

            // Reloads from the saved request rather than fetching it again, so the grid and
            // buttons show status InProgress at once.
            Reload(DesignerHelpRequest.FromShared(request));
        }

        /// <summary>
        /// Raised after resolve, cancel, set in progress and a successful apply, so the owner can
        /// refresh its list; the null-conditional call covers the case of no subscribers.
        /// </summary>
        public event Action ChangesSaved;

        /// <summary>
        /// Set once in the constructor; every action goes through it.
        /// </summary>
        private MonitoringPresenter Presenter { get; }
        /// <summary>
        /// Null until the first Reload, and replaced on each later Reload.
        /// </summary>
        private DesignerHelpRequest DesignerHelpRequest { get; set; }
        /// <summary>
        /// Derived from DesignerHelpRequest in Reload; this is the object the action handlers pass
        /// to the presenter.
        /// </summary>
        private SharedHelpRequest SharedHelpRequest { get; set; }
    }
}
