/*
 * Lets a designer link a step to a server object version, held either as an IVersionDependency or
 * as a TerminateConfiguration set through one of the two Bind overloads. On load it registers with
 * the session handler and shows the linked version's long display name; the session supplies and
 * later removes the SubTaskPresenter that the server calls go through. Picking, creating or
 * clearing a version all end in SetVersion, which writes the version into the bound configuration,
 * refreshes the label and OPEN button, and raises VersionChanged. RefreshBind, SetVersion and the
 * OPEN handler prefer the dependency when both bindings are set.
 */
using ElbeRix.Controls;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DependencyInjection;
using Elberix.Flow.Studio.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class SubTaskVersionPickerControl : UserControl, ISessionDependentObject
    {
        /// <summary>
        /// Raised by the OPEN handler with the arguments the presenter prepared, passing the
        /// clicked button as sender.
        /// </summary>
        public event EventHandler<OpenObjectEventArgs> OpenWorkflow;
        
        /// <summary>
        /// Proxies btnNew's visibility, so callers can hide the NEW action without reaching into
        /// the layout.
        /// </summary>
        public bool ShowNewButton { get => btnNew.Visible; set => btnNew.Visible = value; }
        public IEnumerable<WorkflowVariable> NewStartParameters { get; set; }

        /// <summary>
        /// Handed to NewWorkflowForm.SetValidTypes; callers may narrow this list before the NEW
        /// button is used.
        /// </summary>
        public List<ServerObjectType> ValidNewTypes = new List<ServerObjectType>()
        {
            ServerObjectType.Subroutine,
            ServerObjectType.Task,
            ServerObjectType.Workflow
        };
        /// <summary>
        /// Passed to the pick form; when it equals OfflineResources, new objects are created with
        /// the last CreateNewServerObjectAsync argument set to true.
        /// </summary>
        public ServerContentPickerControl.ItemFlags ItemFlags { get; set; } = ServerContentPickerControl.ItemFlags.Fragments;

        /// <summary>
        /// Null until ProvideSession runs and again after SessionEnded; the pick callback and the
        /// OPEN handler skip their work while it is null.
        /// </summary>
        private SubTaskPresenter _presenter = null; 
        /// <summary>
        /// The object that owns this step, checked against a picked version by
        /// AcceptableVersionAsync to reject circular dependencies.
        /// </summary>
        private Guid _objectIdentifier;

        private IVersionDependency _configuration;
        /// <summary>
        /// Alternative binding; when set, a picked version is accepted without the circular
        /// dependency check.
        /// </summary>
        private TerminateConfiguration _terminateConfigOrNull;
        private bool _showOpenButton = false;
        /// <summary>
        /// Notified with the NewWorkflowForm when it is created and again once it is gone.
        /// </summary>
        private readonly IMessageHandler<IRealignableForm> _realignableFormMessageHandler;

        public SubTaskVersionPickerControl()
        {
            InitializeComponent();
            // OPEN stays disabled until a non-empty version has been shown.
            openFlowButton.Enabled = false;
            Load += async (_, __) =>
            {
                // Skipped in design mode, so the designer surface makes no session or server
                // calls.
                if (!DesignMode)
                {
                    SessionHandler.Current.RegisterSessionDependentObject(this);
                    // RefreshBind dereferences _presenter when a version is bound, so the session
                    // must have been provided by this point.
                    await RefreshBind();
                }

            };

            btnNew.Click += async (_, __) =>
            {
                await CreateNewWorkflow();
            };

            _realignableFormMessageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();
        }

        /// <summary>
        /// Raised at the end of every SetVersion, including when the field is cleared.
        /// </summary>
        public event EventHandler VersionChanged;

        /// <summary>
        /// Set by the owner; picking, creating and opening all wrap their server calls in it and
        /// need it assigned.
        /// </summary>
        internal ProgressService ProgressService { get; set; }

        /// <summary>
        /// Only stores the binding; the label updates on the next RefreshBind or Load.
        /// </summary>
        public void Bind(TerminateConfiguration bindItem, Guid bindObjectIdentifier)
        {
            _terminateConfigOrNull = bindItem;
            _objectIdentifier = bindObjectIdentifier;
        }

        public void Bind(IVersionDependency config, Guid bindObjectIdentifier)
        {
            _configuration = config;
            _objectIdentifier = bindObjectIdentifier;
        }

        /// <summary>
        /// When neither binding holds a non-empty version, the label and OPEN button are left as
        /// they were.
        /// </summary>
        public async Task RefreshBind()
        {
            if (_configuration != null && _configuration.VersionIdentifier != Guid.Empty)
            {
                displayNameLabel.Text = await _presenter.ConvertToLongVersionDisplayNameAsync(_configuration.VersionIdentifier);
                openFlowButton.Enabled = true;
            }
            else if(_terminateConfigOrNull != null && _terminateConfigOrNull.LinkedVersionIdentifier != Guid.Empty)
            {
                displayNameLabel.Text = await _presenter.ConvertToLongVersionDisplayNameAsync(_terminateConfigOrNull.LinkedVersionIdentifier);
                openFlowButton.Enabled = true;

            }
        }

        /// <summary>
        /// Keeps the backing flag and the button's visibility in step.
        /// </summary>
        public bool ShowOpenButton { get => _showOpenButton; set { openFlowButton.Visible = value;  _showOpenButton = value; } }

        private async void pickButton_Click(object sender, EventArgs e)
        {
            var pickForm = new ServerContentPickForm(ItemFlags);
            // The currently linked version; Guid.Empty means nothing is linked and the pick form
            // gets no preselected version.
            var identifier = (_configuration?.VersionIdentifier ?? _terminateConfigOrNull.LinkedVersionIdentifier);

            if (identifier != Guid.Empty)
            {
                pickForm.SetLastActiveVersion(identifier);
            }

            // Anchors the form just inside the PICK button's right edge at mid-height: with the
            // button at (175, 3) and size 40x21 the point is (208, 13) in control coordinates,
            // then converted to screen coordinates.
            var location = this.PointToScreen(
                        new Point(
                                pickButton.Location.X + pickButton.Width - 7,
                                pickButton.Location.Y + (pickButton.Height / 2)
                            )
                );

            pickForm.AnchorPoint = location;

            pickForm.Pick += versionIdentifier =>
            {
                // Runs the handler on the UI thread; the form is closed first, and picking the
                // already linked version changes nothing.
                Invoke(new Action(async () =>
                {
                    pickForm.Close();


                    if (_presenter != null && identifier != versionIdentifier)
                    {
                        // The version data is loaded before the acceptance check so SetVersion can
                        // use the deserialized container.
                        var container = ModelSerializer.DeserializeContainer(await ProgressService.ExecuteWithProgress(_presenter.GetVersionDataAsync(versionIdentifier)));

                        if (_terminateConfigOrNull != null || await _presenter.AcceptableVersionAsync(_objectIdentifier, versionIdentifier, false))
                        {
                            await SetVersion(versionIdentifier, container);
                        }
                        else
                            MessageBox.Show("Invalid configuration, circular dependencies not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }));
            };
            // Shown modelessly, so the existence checks below run while the form is open.
            pickForm.Show();

            // When the linked version still exists on the server, the pick form opens its version
            // picker on the owning object.
            var versionIdentifierOfLinkedOrNull = false;
            if(_configuration != null)
            {
                versionIdentifierOfLinkedOrNull = await ProgressService.ExecuteWithProgress(_presenter.CheckIfServerObjectExistsAsync(_configuration.VersionIdentifier));
            }
            if (_terminateConfigOrNull != null)
            {
                versionIdentifierOfLinkedOrNull = await ProgressService.ExecuteWithProgress(_presenter.CheckIfServerObjectExistsAsync(_terminateConfigOrNull.LinkedVersionIdentifier));
            }

            if (versionIdentifierOfLinkedOrNull && _configuration != null)
            {
                pickForm.ShowVersionPicker(_presenter.GetServerObjectIdentifier(_configuration.VersionIdentifier), true);
            }
            if (versionIdentifierOfLinkedOrNull && _terminateConfigOrNull != null)
            {
                pickForm.ShowVersionPicker(_presenter.GetServerObjectIdentifier(_terminateConfigOrNull.LinkedVersionIdentifier), true);
            }
        }

        /// <summary>
        /// An empty identifier with a null container clears the binding.
        /// </summary>
        private async Task SetVersion(Guid versionIdentifier, Data.Container container)
        {
            if (_configuration != null)
            {
                await UpdateDependentConfiguration(versionIdentifier, container);
            }
            else if (_terminateConfigOrNull != null)
            {
                _terminateConfigOrNull.LinkedVersionIdentifier = versionIdentifier;
                // Without a container the linked workflow identifier is reset to Guid.Empty
                // instead of being looked up.
                _terminateConfigOrNull.LinkedWorkflowIdentifier = container != null ? await _presenter.GetObjectIdentifierAsync(versionIdentifier) : Guid.Empty;

                // A null container passes null, so the mappings are updated from no start
                // parameters.
                _terminateConfigOrNull.UpdateLinkedWorkflowVariableMappings(container?.Header.StartParameters?.WorkflowVariableCollection);
            }

            if (versionIdentifier == Guid.Empty)
            {
                displayNameLabel.Text = string.Empty;
                openFlowButton.Enabled = false;
            }
            else
            {
                displayNameLabel.Text = await _presenter.ConvertToLongVersionDisplayNameAsync(versionIdentifier);
                openFlowButton.Enabled = true;
            }

            VersionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null container resets the dependency to an empty version, empty text and empty
        /// variable collections.
        /// </summary>
        private async Task UpdateDependentConfiguration(Guid versionIdentifier, Container container)
        {
            if (container == null)
            {
                _configuration.UpdateConfiguration(
                    Guid.Empty,
                    string.Empty,
                    new SerializableWorkflowVariableCollection(WorkflowVariableCollection.Empty()),
                    new SerializableWorkflowVariableCollection(WorkflowVariableCollection.Empty()),
                    false);
            }
            else
            {
                // Falls back to an empty collection when the header has none.
                var inputVariableConfig = container.Header.OutputVariableCollection ?? new SerializableWorkflowVariableCollection(WorkflowVariableCollection.Empty());
                var versionInformation = await _presenter.GetVersionInformationAsync(versionIdentifier);

                _configuration.UpdateConfiguration(
                    versionIdentifier,
                    versionInformation,
                    inputVariableConfig,
                    container.Header.StartParameters,
                    _presenter.IsWorkflowType(versionIdentifier, ServerObjectType.Task));
            }
        }

        public void ProvideSession(AdminSession adminSession)
        {
            // A new presenter is built for each session.
            _presenter = new SubTaskPresenter(adminSession);
        }

        public void SessionEnded(bool hard)
        {
            // Drops the presenter whether or not the end is hard.
            _presenter = null;
        }
        public bool TryUnloadSessionDependencies()
        {
            // Nothing here prevents the session from unloading.
            return true;
        }

        /// <summary>
        /// Creates a server object from the dialog, saves a first version holding only an initial
        /// step, then links that version through the same SetVersion path as picking.
        /// </summary>
        private async Task CreateNewWorkflow()
        {
            var form = new NewWorkflowForm();
            using (form)
            {
                _realignableFormMessageHandler.Publish(new Message<IRealignableForm>(form, MessageChangeType.Create));

                form.SetValidTypes(ValidNewTypes);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Item1 is the new object's identifier and Item2 its version identifier, as
                    // used in the header below.
                    var ids =
                        await _presenter.CreateNewServerObjectAsync(
                            form.GetTitleText(),
                            form.SelectedServerObjectType,
                            Guid.Empty,
                            form.BackgroundColorIndex,
                            form.SelectedIconString,
                            UserSettings.Instance.PrimaryLanguageCode,
                            ItemFlags == ServerContentPickerControl.ItemFlags.OfflineResources);

                    // A 48x48 start step at the origin so the saved version has an entry point.
                    var initialStep = new InitialStepItem()
                    {
                        Size = new SizeF(48, 48),
                        Center = new PointF(0, 0),
                        Tag = new InitialStepConfiguration()
                    };

                    var header = new WorkflowHeader()
                    {
                        Id = ids.Item1.ToString(),
                        VersionId = ids.Item2,
                        Properties = new WorkflowProperties()
                        {
                            Type = form.SelectedServerObjectType,
                            IconStringName = form.SelectedIconString,
                            Title = new DesignerLocalizedString(),
                        }
                    };

                    // Serialized with no swimlanes or phases and written into the new version.
                    var serializedWorkflow = ModelSerializer.SerializeCore(new List<CanvasItem> { initialStep }, header, Enumerable.Empty<Swimlane>(), Enumerable.Empty<SwimlanePhase>());
                    await ProgressService.ExecuteWithProgress(_presenter.SaveServerObjectDataToVersionAsync(ids.Item2, serializedWorkflow));

                    // Read back from the server so the container matches what a later pick would
                    // load.
                    var container = ModelSerializer.DeserializeContainer(await ProgressService.ExecuteWithProgress(_presenter.GetVersionDataAsync(ids.Item2)));
                    await SetVersion(ids.Item2, container);

                    // Reloads the server objects so the new object is listed afterwards.
                    await ProgressService.ExecuteWithProgress(_presenter.ReloadServerObjectsAsync());
                }
            }

            // Published after the using block, so the Delete message follows both a confirmed and
            // a cancelled dialog.
            _realignableFormMessageHandler.Publish(new Message<IRealignableForm>(form, MessageChangeType.Delete));
        }

        private async void openFlowButton_Click(object sender, EventArgs e)
        {
            // Falls back to Guid.Empty when neither binding is set.
            var versionIdentifier = _configuration?.VersionIdentifier ?? _terminateConfigOrNull?.LinkedVersionIdentifier ?? Guid.Empty;
            if (_presenter == null)
            {
                return;
            }
            var args = await ProgressService.ExecuteWithProgress(_presenter.PrepareOpenVersionAsync(versionIdentifier));

            // A null result means the presenter could not prepare the version for opening.
            if (args == null)
            {
                MessageBox.Show("Could not open workflow.");
                return;
            }

            OpenWorkflow?.Invoke(sender, args);
        }

        private async void clearButton_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(this, "Sure you want to clear field?", "Confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (result == DialogResult.OK)
            {
                // Clearing runs through SetVersion, which resets the configuration, empties the
                // label, disables OPEN and raises VersionChanged.
                await SetVersion(Guid.Empty, null);
            }
        }

    }
}
