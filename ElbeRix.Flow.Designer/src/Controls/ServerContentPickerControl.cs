/*
 * Shows the server's workflows, menus, folders and application packages in a multi-select tree and
 * turns user actions on them into presenter calls. ProvideSession builds the presenter, which
 * fills the tree through BindTree and reports its state through the view methods such as
 * ShowNoContentMessage. Reloads, context-menu commands, renames and drag and drop then go through
 * that presenter, with slow calls wrapped in the progress service, while the search box only hides
 * and expands rows already loaded. The presenter, the export/import helper made at the end of
 * ProvideSession and the dragNodes array are state that most handlers share. After a change the
 * control reloads and raises or publishes events so that other windows can refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Controls.ClickThrough;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.ServerContent;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData;
using ElbeRix.Flow.Designer.ViewModels;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.ServerContentNode;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;
using PublishSubscribe.Extension;

namespace ElbeRix.Flow.Designer.Controls
{
	public class ServerContentPickerControl : UserControl, IServerContentView, ISessionDependentObject
	{
		/// <summary>
		/// Each member is a separate bit, so values can be combined with | and tested with &amp;;
		/// FilterServerObjects and ProvideSession read the combination held in Items.
		/// </summary>
		[Flags]
		public enum ItemFlags
		{
			None = 0x00,
			UserWorkflows = 0x01,
			Menus = 0x02,
			Fragments = 0x04,
			MachineWorkflows = 0x08,
			OfflineResources = 0x10,
			ApplicationPackages = 0x20
		}

		/// <summary>
		/// Wraps presenter tasks so they run with progress shown on this control; every slow call
		/// below goes through ExecuteWithProgress.
		/// </summary>
		private readonly ProgressService progressService;
		private readonly ApplicationPackageService applicationPackageService;
		/// <summary>
		/// Created in ProvideSession and set back to null in SessionEnded. While it is null,
		/// ReloadContent and CheckForSubscriptionUpdates do nothing, but most menu handlers call it
		/// without a check.
		/// </summary>
		private ElbeRix.Flow.Designer.Presenter.ServerContentPresenter presenter;
		/// <summary>
		/// Tag nodes of the rows being dragged. ItemDrag sets it, DragOver reads it to tell this
		/// tree's drags from outside ones, and DragDrop and ApplyApplicationPackageChanges consume
		/// it before it is cleared.
		/// </summary>
		private Node[] dragNodes;
		/// <summary>
		/// True while the inline label editor is open; ReloadContent checks it so that the model
		/// isn't rebuilt under an open editor.
		/// </summary>
		private bool renaming;
		private bool allowRename;
		/// <summary>
		/// Version identifier stored by MarkVersionOwner and turned into an object identifier in
		/// OnLoad; Guid.Empty means nothing to highlight.
		/// </summary>
		private Guid activeVersion;

		public event Action<OpenObjectEventArgs> OnOpenServerObject;
		public event Action<Guid> OpenMenuConfiguration;
		public event EventHandler<Guid> OpenPackageConfiguration;

		public event EventHandler<ObjectItemEventArgs> ServerObjectRenamed;
		public event EventHandler<ObjectItemEventArgs> ServerObjectDeletedOrLocked;

		public event Action<Guid, Guid> ShowNewWorkflowForm;
		public event EventHandler ReloadMenus;
		/// <summary>
		/// Holds only the handler from the latest OnServerContentLoadedEnqueue call; earlier
		/// handlers stay subscribed to ServerContentLoaded until they run.
		/// </summary>
		private EventHandler onServerContentLoaded;

		/// <summary>
		/// The default value is 0x2F, which is every flag except OfflineResources, so offline
		/// resources are listed only when a caller adds that flag.
		/// </summary>
		public ItemFlags Items { get; set; } = ItemFlags.UserWorkflows | ItemFlags.Menus | ItemFlags.Fragments | ItemFlags.MachineWorkflows | ItemFlags.ApplicationPackages;

		public bool OpenOnSingleClick { get; set; }

		public bool ExcludeSeeded { get; set; }

		/// <summary>
		/// Reads the presenter directly, so it must not be read before ProvideSession;
		/// ReloadContent checks presenter for null first, and || stops the check there.
		/// </summary>
		public bool IsRefreshing
		{
			get => this.presenter.ReloadingObjects();
		}

		public bool IsApplicationPackage => FeatureSet.Local.HasFeature(FlowFeature.ApplicationPackages);

		public bool AllowDragAndDrop { get; set; }

		/// <summary>
		/// The setter also turns editing in the row text control on or off, so that inline renaming
		/// follows this flag.
		/// </summary>
		public bool AllowRename
		{
			get => this.allowRename;
			set
			{
				this.allowRename = value;
				this.textBox.EditEnabled = value;
			}
		}

		/// <summary>
		/// One menu instance reused for every right click; ServerObjectTreeViewOnMouseUp clears and
		/// refills it each time.
		/// </summary>
		readonly ContextMenuStrip rightClickItemContextMenu = new ContextMenuStrip();
		readonly ServerObjectViewModelFactory _serverObjectViewModelFactory = new ServerObjectViewModelFactory();
		private ExportImportHelper exportImportService;
		private IContainer components;
		private ActiveNodeTextBox textBox;
		private ClickThroughLabel messageLabel;
		private Aga.Controls.Tree.TreeViewAdv serverObjectTreeView;
		private ElbeRix.Controls.SearchTextBox searchTextBox;
		private ElbeRix.Controls.SolidLineControl separatorLine;

		/// <summary>
		/// Wires the tree after the designer code has run. NodeControls is cleared and rebuilt, so
		/// the designer-added text box is placed again between the state icon and the warning icon;
		/// the order of Add calls is the left-to-right order of the parts drawn in each row.
		/// </summary>
		public ServerContentPickerControl()
		{
			this.InitializeComponent();
			this.progressService = new ProgressService(this, 3);
			this.serverObjectTreeView.AllowDrop = true;

			this.serverObjectTreeView.ShowPlusMinus = false;

			this.serverObjectTreeView.SelectionChanged += this.TreeViewOnSelectionChanged;
			this.serverObjectTreeView.NodeMouseDoubleClick += this.TreeViewOnNodeMouseDoubleClick;

			this.serverObjectTreeView.ItemDrag += this.ServerObjectTreeViewOnItemDrag;
			this.serverObjectTreeView.MouseUp += this.ServerObjectTreeViewOnMouseUp;
			this.serverObjectTreeView.KeyUp += ServerObjectTreeViewOnKeyPress;
			this.serverObjectTreeView.RowDraw += ServerObjectTreeView_RowDraw;

			// Replaces the black drop mark set in InitializeComponent.
			this.serverObjectTreeView.DragDropMarkColor = Color.Gray;
			this.serverObjectTreeView.DragDropMarkWidth = 1.0f;

			this.serverObjectTreeView.NodeControls.Clear();
			this.serverObjectTreeView.NodeControls.Add(new ExpandedNodeStateIcon());

			this.serverObjectTreeView.DragOver += this.ServerObjectTreeView_DragOver;
			this.serverObjectTreeView.DragDrop += this.ServerObjectTreeViewOnDragDrop;

			var stateIcon = new ServerContentNodeStateIcon();
			this.serverObjectTreeView.NodeControls.Add(stateIcon);
			this.serverObjectTreeView.NodeControls.Add(this.textBox);

			this.textBox.LabelChanged += this.TextBoxOnLabelChanged;
			this.textBox.UseCompatibleTextRendering = true;
			// These two handlers keep renaming in step with the editor, which is what
			// ReloadContent checks.
			this.textBox.EditorShowing += (sender, args) => this.renaming = true;
			this.textBox.EditorHided += (sender, args) => this.renaming = false;

			this.serverObjectTreeView.NodeControls.Add(new WorkflowWarningIconControl());

			this.serverObjectTreeView.ShowNodeToolTips = true;

			this.serverObjectTreeView.NodeControls.Add(new SubscribedIconControl());
			this.serverObjectTreeView.NodeControls.Add(new ScheduledIconControl());

			// The lock column is added only when the feature is on at construction time; turning
			// the feature on later does not add it.
			if (FeatureSet.Local.HasFeature(FlowFeature.ApplicationPackageLocking))
				this.serverObjectTreeView.NodeControls.Add(new PackageLockControl());

			// Each keystroke re-runs FilterTree over the rows already in the tree; it makes no
			// server call.
			this.searchTextBox.TextChanged += (sender, args) => this.FilterTree();

			this.applicationPackageService = new ApplicationPackageService(this.progressService, new ApplicationPackageConfigurationPresenter(), FeatureSet.Local.GetFeatureFlags());
		}

		/// <summary>
		/// Skipped in the designer so that no session or presenter work runs at design time. An
		/// active version stored by MarkVersionOwner before load is resolved to its object and
		/// highlighted here.
		/// </summary>
		protected override async void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!this.DesignMode)
			{
				SessionHandler.Current.RegisterSessionDependentObject(this);
				if (activeVersion != Guid.Empty)
				{
					MarkAsActive(await this.presenter.GetObjectIdentifierAsync(activeVersion));
				}
			}
		}

		/// <summary>
		/// Guards against a missing presenter, an open rename editor and an overlapping reload, and
		/// returns without raising ServerContentLoaded in those cases. A silent reload uses
		/// SilentReloadObjectsAsync, while silent=false uses ReloadObjectsAsync.
		/// </summary>
		public async Task ReloadContent(bool silent = true)
		{
			if (this.presenter == null || this.renaming || this.IsRefreshing)
			{
				return;
			}

			await this.progressService.ExecuteWithProgress(silent ? this.presenter.SilentReloadObjectsAsync() : this.presenter.ReloadObjectsAsync());

			// Raising the event runs any one-shot actions queued by OnServerContentLoadedEnqueue.
			this.ServerContentLoaded?.Invoke(this, EventArgs.Empty);
		}

		private event EventHandler ServerContentLoaded;

		/// <summary>
		/// Called by the presenter with the tree model. Invoke runs the assignment on the control's
		/// UI thread, and a disposed control is skipped.
		/// </summary>
		public void BindTree(FlowEnvironmentViewModel model)
		{
			if (this.IsDisposed)
				return;

			this.serverObjectTreeView.Invoke(new Action(() => { this.serverObjectTreeView.Model = model; }));
		}

		/// <summary>
		/// Builds a new presenter for the session. The menu and package flags decide whether those
		/// kinds are loaded, and FilterServerObjects is passed in as the filter for server objects.
		/// The export/import helper is made only after the first load completes, so the export,
		/// import, remap and drop handlers that use it depend on this method having finished.
		/// </summary>
		public async void ProvideSession(AdminSession adminSession)
		{
			bool showMenus = (this.Items & ItemFlags.Menus) == ItemFlags.Menus;
			bool showPackages = (this.Items & ItemFlags.ApplicationPackages) == ItemFlags.ApplicationPackages;

			this.presenter = new ElbeRix.Flow.Designer.Presenter.ServerContentPresenter(this, adminSession, this.FilterServerObjects, showMenus, showPackages, NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedApplicationPackageBasic>>());

			this.presenter.OpenObject += this.PresenterOpenObject;
			this.presenter.OpenMenu += this.OnOpenMenu;
			this.presenter.OpenPackage += this.OnPackageOpen;
			this.presenter.RefreshMenus += PresenterRefreshMenus;

			await this.progressService.ExecuteWithProgress(this.presenter.OnLoadAsync());

			this.ServerContentLoaded?.Invoke(this, EventArgs.Empty);

			exportImportService = new ExportImportHelper(progressService, presenter);
		}

		private void PresenterRefreshMenus(object sender, EventArgs e)
		{
			ReloadMenus?.Invoke(sender, e);
		}

		/// <summary>
		/// A soft end unloads the presenter's content first, while a hard end skips Unload. Both
		/// unhook the open handlers and clear the presenter, which turns later ReloadContent calls
		/// into no-ops.
		/// </summary>
		public void SessionEnded(bool hard)
		{
			if (this.presenter != null)
			{
				if (!hard)
				{
					this.presenter.Unload();
				}

				this.presenter.OpenObject -= this.PresenterOpenObject;
				this.presenter.OpenMenu -= this.OnOpenMenu;
				this.presenter.OpenPackage -= this.OnPackageOpen;
                this.presenter = null;
			}
		}

		/// <summary>
		/// Always reports that unloading may go ahead; nothing here blocks the end of a session.
		/// </summary>
		public bool TryUnloadSessionDependencies()
		{
			return true;
		}

		/// <summary>
		/// The label sits over the tree area, so bringing it to the front hides the tree rows until
		/// ClearMessage runs.
		/// </summary>
		public void ShowOfflineMessage()
		{
			if (this.IsDisposed)
				return;

			this.Invoke(new Action(() =>
			                       {
				                       this.messageLabel.Text = "Client offline";
				                       this.messageLabel.BringToFront();
			                       }));
		}

		public void ShowNoContentMessage()
		{
			if (this.IsDisposed)
				return;

			this.Invoke(new Action(() =>
			                       {
				                       this.messageLabel.Text = "No server content";
				                       this.messageLabel.BringToFront();
			                       }));
		}

		/// <summary>
		/// Reverses ShowOfflineMessage and ShowNoContentMessage by putting the tree back on top,
		/// then redraws it.
		/// </summary>
		public void ClearMessage()
		{
			if (this.IsDisposed)
				return;

			this.Invoke(new Action(() =>
			                       {
				                       this.messageLabel.Text = string.Empty;
				                       this.messageLabel.SendToBack();

				                       this.serverObjectTreeView.BringToFront();
				                       this.serverObjectTreeView.Invalidate();
			                       }));
		}

		/// <summary>
		/// The text control draws the row whose identifier matches ActiveIdentifier differently;
		/// Invalidate makes the change show at once.
		/// </summary>
		public void MarkAsActive(Guid identifier)
		{
			this.textBox.ActiveIdentifier = identifier;
			this.serverObjectTreeView.Invalidate();
		}


		/// <summary>
		/// Only stores the version; OnLoad turns it into an object identifier and calls
		/// MarkAsActive.
		/// </summary>
		public void MarkVersionOwner(Guid lastActiveVersion)
		{
			this.activeVersion = lastActiveVersion;
		}

		public async Task CheckForSubscriptionUpdates(bool silent)
		{
			if (this.presenter != null)
				await this.progressService.ExecuteWithProgress(this.presenter.CheckForSubscriptionUpdatesAsync(silent));
		}

		/// <summary>
		/// Queues an action to run once at the next ServerContentLoaded. The handler removes itself
		/// after running, so a later load does not repeat the action. Several calls queue several
		/// actions, and all of them run on the same load.
		/// </summary>
		public void OnServerContentLoadedEnqueue(Action action)
		{
			EventHandler handler = null;
			handler = (a, b) =>
			                             {
				                             action();
				                             this.ServerContentLoaded -= handler;
			                             };
			this.onServerContentLoaded = handler;
			this.ServerContentLoaded += handler;
		}

		/// <summary>
		/// Locking is refused up front when the package has uncommitted versions. Otherwise the
		/// lock form runs with its own progress service, and the tree is reloaded and a reload
		/// notice published for the package, whatever the dialog result.
		/// </summary>
		public async Task SetPackageLockStatus(ServerApplicationPackageFolderTreeNode node, bool lockStatus)
		{
			// we have to check for uncommited versions beforehand becouse on lock all children (workflows) have to be published
			if (lockStatus && presenter.ContainsUncommittedVersions(new List<Node>() { node }))
			{
				MessageBox.Show("The package contains uncommited workflows.",
							"Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
				return; ;
			}

			using (var form = new PackageLockForm())
			{
				form.ProgressServiceSet(new ProgressService(form, 6));
				form.Bind(lockStatus, node, this);
				form.ShowDialog();
				await ReloadContent();
				await PublishSubscribe.Extension.PubSubExtensions.PublishAsync<PubSubServerObjectsReloaded>(this, new PubSubServerObjectsReloaded(node.Identifier));
			}

		}

		#region NodeEvent

		/// <summary>
		/// Fires when the inline editor commits a new label. The rename is sent only when renaming
		/// is allowed and a Node is selected, and listeners are told after the presenter has
		/// finished.
		/// </summary>
		private async void TextBoxOnLabelChanged(object sender, EventArgs eventArgs)
		{
			if (!(this.serverObjectTreeView.SelectedNode?.Tag is Node selectedNode) || !this.AllowRename)
				return;

			await this.progressService.ExecuteWithProgress(this.presenter.RenamedNodeAsync(selectedNode));
			UpdateNodeName(selectedNode);
		}

        /// <summary>
        /// Only server objects, menus and application packages raise ServerObjectRenamed; any other
        /// node type, such as a plain folder, raises nothing.
        /// </summary>
        public void UpdateNodeName(Node selectedNode)
        {
            switch (selectedNode)
            {
                case ServerObjectTreeNode serverObjectTreeNode:
                    this.ServerObjectRenamed?.Invoke(this, new ObjectItemEventArgs { ObjectIdentifier = serverObjectTreeNode.Identifier });
                    return;
                case ServerMenuTreeNode serverMenuTreeNode:
                    this.ServerObjectRenamed?.Invoke(this, new ObjectItemEventArgs { ObjectIdentifier = serverMenuTreeNode.Identifier });
                    return;
                case ServerApplicationPackageTreeNode serverApplicationPackageTreeNode:
                    this.ServerObjectRenamed?.Invoke(this, new ObjectItemEventArgs { ObjectIdentifier = serverApplicationPackageTreeNode.Identifier });
                    return;
            }
        }

        public void UpdateView()
        {
            this.Refresh();
        }

        /// <summary>
        /// Rebuilds the context menu on each right-button release. When the control is hosted in
        /// ServerContentPickForm there is no menu at all. Sections come from the view-model factory
        /// based on the selection and feature flags, sub-items are nested one level deep, and a
        /// separator follows every section, including the last.
        /// </summary>
        private void ServerObjectTreeViewOnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			if (this.Parent is ServerContentPickForm)
				return;

			var selectedNodes = this.serverObjectTreeView.SelectedNodes.Select(x => x.Tag as Node).ToList();
			var selectedNodeTreeNodeAdv = this.serverObjectTreeView.SelectedNode;
			var selectedTNode = selectedNodeTreeNodeAdv?.Tag as Node;

			this.rightClickItemContextMenu.Items.Clear();

			// The Update entry is offered only for a single selected subscription and is greyed
			// out when that subscription is already on its latest version.
			if (selectedNodes.Count == 1 && selectedTNode is SubscriptionTreeNode subscriptionTreeNode)
			{
				var updateMenuItem = new ToolStripMenuItem
				{
					Name = "Update",
					Text = "Update",
					Enabled = !subscriptionTreeNode.IsLatestVersion,
				};

				updateMenuItem.Click += async (o, args) => await UpdateSubscribed(selectedTNode as SubscriptionTreeNode);

				this.rightClickItemContextMenu.Items.Add(updateMenuItem);
				this.rightClickItemContextMenu.Items.Add(new ToolStripSeparator());
			}

			var newFeatureFlags = FeatureSet.Local.GetFeatureFlags();

			List<List<IToolStripMenuItem>> rightClickItemMenuSections = this._serverObjectViewModelFactory.GetToolStripMenuSectionsForNode(selectedNodes, selectedNodeTreeNodeAdv, this, newFeatureFlags);

			foreach (var toolStripMenuItems in rightClickItemMenuSections)
			{
				foreach (var toolStripMenuItem in toolStripMenuItems)
				{
					var item = StripItemCreator(toolStripMenuItem);

					if (toolStripMenuItem.SubItems != null && toolStripMenuItem.SubItems.Any())
					{
						foreach (var toolStripMenuItemSubItem in toolStripMenuItem.SubItems)
						{
							item.DropDownItems.Add(StripItemCreator(toolStripMenuItemSubItem));
						}
					}

					this.rightClickItemContextMenu.Items.Add(item);
				}

				this.rightClickItemContextMenu.Items.Add(new ToolStripSeparator());
			}

			rightClickItemContextMenu.Show(this, e.Location);
		}

		/// <summary>
		/// Copies name, text and enabled state into a menu item. When both HasDelegatedAction and
		/// HasAction are set, both handlers are attached and one click runs both.
		/// </summary>
		private static ToolStripMenuItem StripItemCreator(IToolStripMenuItem toolStripMenuItem)
		{
			var item = new ToolStripMenuItem
			{
				Name = toolStripMenuItem.Name,
				Text = toolStripMenuItem.Text,
				Enabled = toolStripMenuItem.Enabled,
			};

			if (toolStripMenuItem.HasDelegatedAction)
			{
				item.Click += async (o, args) => await toolStripMenuItem.DelegatedAction();
			}

			if (toolStripMenuItem.HasAction)
			{
				item.Click += (o, args) => toolStripMenuItem.Action();
			}

			return item;
		}

		/// <summary>
		/// Uses a short-lived helper that is disposed after the update; the helper is handed the
		/// reload to run as its callback.
		/// </summary>
		private async Task UpdateSubscribed(SubscriptionTreeNode subscriptionTreeNode)
		{
			using (var helper = new ExportImportHelper(this.progressService, this.presenter))
			{
				await helper.UpdateSubscription(subscriptionTreeNode, async () => { await this.ReloadContent(); });
			}
		}

		/// <summary>
		/// Loads and deserializes the latest version to find the swimlane holding the initial step,
		/// then picks a link dialog. A mobile link gets no user list. A machine workflow, or a user
		/// workflow whose initial step sits in a machine swimlane, gets machine users and the
		/// server address. Any other user workflow gets public users and the remembered web client
		/// URL. Other object types show no dialog at all.
		/// </summary>
		public async Task ShowLinkGenerator(ServerObjectTreeNode node, bool isMobileClientLink, bool isMobileDeepLink)
		{
			var latestVersionId = this.presenter.GetLatestVersionIdentifier(node.Identifier);
			var container = ModelSerializer.DeserializeContainer(await this.progressService.ExecuteWithProgress(this.presenter.GetVersionDataAsync(latestVersionId)));
			var items = ModelSerializer.DeserializeItems(container);
			List<Swimlane> swimlanes = ModelSerializer.DeserializeSwimlanes(container);

			var initalStep = items.OfType<InitialStepItem>().FirstOrDefault();
			// Null when there is no initial step or no swimlane contains it; the branches below
			// treat null as a lane that is not a machine lane.
			var initialSwimlane = swimlanes.FirstOrDefault(s => s.Contains(initalStep));
			// The same empty dictionary is handed to whichever configuration is built, so the
			// dialog can fill in parameter mappings.
			var mappings = new Dictionary<string, string>();

			if (isMobileClientLink)
			{
				using (var generateLinkForm = new GenerateLinkForm())
				{
					
					if (isMobileDeepLink)
					{
						var generateLink = new UserMobileClientDeepLinkConfiguration
						{
							ServerObjectName = node.Text,
							ServerObjectIdentifier = node.Identifier,
							ParameterMappings = mappings,
						};
						generateLinkForm.Bind(generateLink, Enumerable.Empty<SharedUserProfile>());
					}
					else
					{
						var generateLink = new UserMobileClientLinkConfiguration
						{
							ServerObjectName = node.Text,
							ServerObjectIdentifier = node.Identifier,
							ParameterMappings = mappings,
						};
						generateLinkForm.Bind(generateLink, Enumerable.Empty<SharedUserProfile>());
					}
					
					generateLinkForm.ShowDialog();
				}
			}
			else if (node.Type == ServerObjectType.MachineWorkflow || (node.Type == ServerObjectType.UserWorkflow && initialSwimlane != null && initialSwimlane.IsMachineSwimlane()))
			{
				SharedUserProfile[] users = (await this.progressService.ExecuteWithProgress(this.presenter.GetMachineUsers())).ToArray();

				using (var generateLinkForm = new GenerateLinkForm())
				{
					var generateLink = new MachineGenerateLinkConfiguration
					{
						ServerObjectName = node.Text,
						ServerObjectIdentifier = node.Identifier,
						ServerUrl = this.presenter.AdminSession.FlowSession.FlowClient.ServerAddress,
						ParameterMappings = mappings,
					};
					generateLinkForm.Bind(generateLink, users);
					generateLinkForm.ShowDialog();
				}
			}
			else if (node.Type == ServerObjectType.UserWorkflow)
			{
				IEnumerable<SharedUserProfile> users = await this.progressService.ExecuteWithProgress(this.presenter.GetPublicUsers());
				using (var generateLinkForm = new GenerateLinkForm())
				{

					var generateLink = new AzureUserGenerateLinkConfiguration
					{
						ServerObjectName = node.Text,
						ServerObjectIdentifier = node.Identifier,
						WebClientUrl = UserSettings.Instance.PreviousWebClientUrl,
						PublicUser = string.Empty,
						ParameterMappings = mappings,
					};

					generateLinkForm.Bind(generateLink, users);
					generateLinkForm.ShowDialog();

					// Stored after the dialog closes, even if it was cancelled, so the URL the
					// dialog holds is the default for the next link.
					UserSettings.Instance.PreviousWebClientUrl = generateLink.WebClientUrl;
				}
			}
		}

		/// <summary>
		/// Scheduling requires a workflow that starts in a machine lane, or a machine workflow,
		/// that can start without parameters, plus at least one machine user. For a version inside
		/// a locked package only the header is read. Otherwise the container is read and
		/// canBeStarted is always true, so only the lane rule can fail on that path.
		/// </summary>
		public async Task ShowScheduleConfiguration(ServerObjectTreeNode node)
		{
			var latestVersionId = this.presenter.GetLatestVersionIdentifier(node.Identifier);
			var isInLockedApplicationPackage = NodeIsInLockedApplicationPackage(node);

			bool canBeStartedInMachineLaneWithoutParameters = false;
			bool canBeStarted = false;

			
			if (isInLockedApplicationPackage) // we cannot deserialize locked container
			{
				var workflowHeader = await this.progressService.ExecuteWithProgress(this.presenter.GetSharedDesignerWorkflowHeaderAsync(latestVersionId));
				canBeStarted = workflowHeader.CanBeStartedWithoutParameters; 
				canBeStartedInMachineLaneWithoutParameters = (node.Type == ServerObjectType.MachineWorkflow || workflowHeader.StartsInMachineLane) && canBeStarted;
			}
			else
			{
				var container = ModelSerializer.DeserializeContainer(await this.progressService.ExecuteWithProgress(this.presenter.GetVersionDataAsync(latestVersionId)));
				var items = ModelSerializer.DeserializeItems(container);
				List<Swimlane> swimlanes = ModelSerializer.DeserializeSwimlanes(container);

				var initalStep = items.OfType<InitialStepItem>().FirstOrDefault();
				var initialSwimlane = swimlanes.FirstOrDefault(s => s.Contains(initalStep) == true);
				canBeStarted = true;
				var canBeStartedInMachineLane = node.Type == ServerObjectType.UserWorkflow && initialSwimlane != null && initialSwimlane.IsMachineSwimlane();
				canBeStartedInMachineLaneWithoutParameters = (node.Type == ServerObjectType.MachineWorkflow || canBeStartedInMachineLane) && canBeStarted;
			}

			// The message depends on which rule failed. For example, a locked package whose header
			// says parameters are required leaves canBeStarted false, which shows the
			// start-parameter message; canBeStarted true with a user lane shows the machine-lane
			// message.
			if (!canBeStartedInMachineLaneWithoutParameters)
			{
				string message = canBeStarted ? "Workflow must start in machine lane or be a machine workflow." : "Workflow cannot have required start parameters.";
				MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			SharedUserProfile[] users = (await this.progressService.ExecuteWithProgress(this.presenter.GetMachineUsers())).ToArray();

			if (!users.Any())
			{
				MessageBox.Show("Missing machine users", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

            using (var form = new WorkflowSchedulerForm())
            {
                form.ProgressServiceSet(new ProgressService(form, 6));
                await form.Bind(node.Text, node.Identifier, users);
                form.ShowDialog();
                // A full reload rather than a silent one, since the schedule state shown by the
                // tree icons may have changed.
                await ReloadContent(false);
            }
        }

		#endregion NodeEvent

		#region Buttons

		/// <summary>
		/// Wired to KeyUp; only the Delete key does anything, and it goes through the same
		/// confirmation path as the menu entry.
		/// </summary>
		private async void ServerObjectTreeViewOnKeyPress(object sender, KeyEventArgs e)
		{
			var nodes = this.serverObjectTreeView.SelectedNodes.Select(x => x.Tag as Node).ToList();

			if (e.KeyCode == Keys.Delete)
				await this.DeleteMenuItemOnClick(nodes);
		}

		/// <summary>
		/// Works through the checks in order. Uncommitted versions first warn, and the export stops
		/// when the first node is a package folder (OK only) or when the user cancels. Next come
		/// dead references, then a single selected package folder, then an offer to include the
		/// dependencies of one server object. After that a warning about menu references, then one
		/// object, one menu, or else everything as a package.
		/// </summary>
		public async Task ExportMenuItemOnClick(List<Node> nodes)
		{
			// check for uncommited versions
			if (this.presenter.ContainsUncommittedVersions(nodes))
			{
				var buttons = nodes[0] is ServerApplicationPackageFolderTreeNode ? MessageBoxButtons.OK : MessageBoxButtons.OKCancel;
				var result = MessageBox.Show("One or more objects contain uncommitted versions, only objects with committed versions will be exported.",
							"Export",
							buttons,
							MessageBoxIcon.Warning);
				// With OK-only buttons this return runs whatever the user clicks.
				if (result == DialogResult.Cancel || buttons == MessageBoxButtons.OK)
				{
					return;
				}
			}

			if (await exportImportService.ContainsDeadVersionDependencies(nodes) || exportImportService.ContainsDeadObjectDependenciesFromMenus(nodes))
			{
				if ((MessageBox.Show("One or more objects contain references to objects or versions not included in this export.", "Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) == DialogResult.Cancel)
					return;
			}

			ServerApplicationPackageFolderTreeNode application_package_node_or_null = nodes.SingleSelectedApplicationPackageFolderOrNull();
			if (application_package_node_or_null != null)
			{
				await this.exportImportService.ExportApplicationPackage(application_package_node_or_null);
				return;
			}

			// Repeats the version dependency check, this time only for a single server object, to
			// decide whether to offer exporting it with its dependencies.
			bool containsDeadDependencies = nodes.Count == 1 && nodes[0] is ServerObjectTreeNode;

			if (containsDeadDependencies)
				containsDeadDependencies = (await exportImportService.ContainsDeadVersionDependencies(nodes));

			if (containsDeadDependencies && MessageBox.Show("Would you like to include all dependencies?", "Export", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				await this.exportImportService.ExportSingleObjectWithDependencies((ServerObjectTreeNode)nodes[0]);
				return;
			}

			if (exportImportService.ContainsDeadObjectDependenciesFromMenus(nodes) && (MessageBox.Show("One or more menus contain references to objects that isn't included in this export, those menu items needs to be solved manual after import.", "Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation)) == DialogResult.Cancel)
				return;

			if (nodes.Count == 1 && nodes[0] is ServerObjectTreeNode)
			{
				await this.exportImportService.ExportSingleObject((ServerObjectTreeNode)nodes[0]);
				return;
			}

			if (nodes.Count == 1 && nodes[0] is ServerMenuTreeNode)
			{
				await this.exportImportService.ExportSingleMenu((ServerMenuTreeNode)nodes[0]);
				return;
			}

			await this.exportImportService.ExportPackage(nodes);
		}


		/// <summary>
		/// The target node may be null; the helper prompts for the file and the tree is reloaded
		/// afterwards whatever the prompt did.
		/// </summary>
		public async Task ImportMenuItemOnClick(Node targetNodeOrNull)
		{
			await exportImportService.PromptImport(targetNodeOrNull);
			await this.ReloadContent();
		}

		public async Task SubscribeMenuItemOnClick(Node targetNodeOrNull)
		{
			using (var helper = new ExportImportHelper(this.progressService, this.presenter))
			{
				await helper.PromptSubscribe(targetNodeOrNull, async () => { await this.ReloadContent(); });
			}
		}

		/// <summary>
		/// Looks for subscription updates before the visible reload, so the tree shows their
		/// result.
		/// </summary>
		public async Task RefreshMenuItemOnClick()
		{
			await this.CheckForSubscriptionUpdates(false);
			await this.ReloadContent(false);
		}

		/// <summary>
		/// Rewrites the latest version in place. Its container is remapped against the node's
		/// application package and saved back under the same version identifier and dependencies,
		/// with empty prerequisites. Any exception is shown to the user, not thrown on.
		/// </summary>
		public async Task RemapMenuItemOnClick(ServerObjectTreeNode node)
		{
			try
			{
				var version = this.presenter.GetLatestVersionOrNull(node.Identifier);
				if (version == null)
				{
					MessageBox.Show("Object contains no version",
						"Menu objects remapping error",
						MessageBoxButtons.OK);
					return;
				}

				var container = await this.presenter.GetVersionDataAsync(version.VersionIdentifier);
				var internalReference_UpdatedContainer = (await this.exportImportService.RemappingService.EnvironmentRemap(container, node.ApplicationPackageIdOrEmpty()));
				// Null when the remapping returns no container; the null is then passed on to the
				// save.
				var result_data = internalReference_UpdatedContainer?.WorkflowContainerData;

				SharedFlowServerVersionPrerequisites pre_requisites = SharedFlowServerVersionPrerequisites.Empty();
                
				await this.presenter.SaveVersionContentAsync(node.Identifier, version.VersionIdentifier, result_data, version.VersionDependencies, version.DirectDependenciesOrNull, pre_requisites);
				await this.PublishAsync(new PubSubServerObjectsReloaded(node.Identifier));
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, "Menu objects remapping error", MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Each entry pairs an object identifier (Item1) with the version to publish (Item2);
		/// Guid.Empty in Item2 means there is nothing to publish. The first such entry stops the
		/// whole run before anything is published.
		/// </summary>
		public async Task PublishMenuItemOnClick(IEnumerable<Node> nodes)
		{
			var publishableVersionIdentifiers = this.presenter.GetPublishableObjectVersionIdentifiers(nodes.ToList()).ToList();

			if (publishableVersionIdentifiers.Any(v => v.Item2 == Guid.Empty))
			{
				var worfklowName = this.presenter.GetDisplayName(publishableVersionIdentifiers.First(v => v.Item2 == Guid.Empty).Item1);

				MessageBox.Show("Can not publish " + worfklowName + ", make sure that it doesn't contain any unfinished versions.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

				return;
			}

			var publishService = new PublishHelper(this.applicationPackageService, this.progressService, this.presenter);

			// Publishes one at a time and stops at the first failure. Objects published before
			// that stay published, and the final reload and count are skipped.
			foreach (var objectVersionIdentifiers in publishableVersionIdentifiers)
			{
				var published = await publishService.CompileAndPublishUnopenVersion(objectVersionIdentifiers.Item1, objectVersionIdentifiers.Item2, true, false);

				if (published)
				{
					this.ServerObjectRenamed?.Invoke(this, new ObjectItemEventArgs { ObjectIdentifier = objectVersionIdentifiers.Item1 });
				}
				else
				{
					var workflowToPublishName = this.presenter.GetDisplayName(objectVersionIdentifiers.Item1);
					MessageBox.Show("An error occurred when publishing " + workflowToPublishName + ", make sure workflow doesn't contain any blocking errors.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			await this.progressService.ExecuteWithProgress(this.presenter.ReloadObjectsAsync());

			// The count is the number of entries requested; it is reached only when every one of
			// them was published.
			MessageBox.Show(String.Format("{0} workflows have been published.", publishableVersionIdentifiers.Count), "Publish", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Does nothing for an empty selection or when any node sits in a locked package. The
		/// confirmation names the single item or gives a count, for example "all 3 objects". After
		/// removal a reload updates packages whose children changed, then the deletion is
		/// published.
		/// </summary>
		public async Task DeleteMenuItemOnClick(List<Node> nodes)
        {
            if (!nodes.Any()) return;
            if (this.checkNodeInLockedPackage(nodes)) return; // if one of them is in locked package - cancel

			var itemName = nodes.Count > 1 ? string.Format("all {0} objects", nodes.Count) : nodes.First().Text;

			if (MessageBox.Show("Do you want to remove " + itemName + "?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				return;

			await this.progressService.ExecuteWithProgress(this.presenter.RemoveNodesAsync(nodes));
			// reload packages that children were removed from
			await this.ReloadContent();
			PubSubExtensions.Publish<PubSubServerContentNodeDeleted>(this, new PubSubServerContentNodeDeleted());
		}

        /// <summary>
        /// Returns the third out value of CheckNodeInLockedPackage, which ShowScheduleConfiguration
        /// uses to choose the header-only path.
        /// </summary>
        bool NodeIsInLockedApplicationPackage(Node node)
        {
            bool isApplicationPackage = node is ServerApplicationPackageFolderTreeNode;

            _serverObjectViewModelFactory.CheckNodeInLockedPackage(node, out _, out _, out var n, isApplicationPackage);

            return n;
        }

        /// <summary>
        /// Stops at the first node for which CheckNodeInLockedPackage sets its third out value,
        /// shows a message and returns true; an empty list returns false.
        /// </summary>
        bool checkNodeInLockedPackage(List<Node> nodes)
        {
            bool isApplicationPackage;
            bool isCurrentlyApplicationPackage = false;
            foreach (var node in nodes)
            {
                isApplicationPackage = node is ServerApplicationPackageFolderTreeNode;
                _serverObjectViewModelFactory.CheckNodeInLockedPackage(node, out _, out _, out isCurrentlyApplicationPackage, isApplicationPackage);
                if (isCurrentlyApplicationPackage)
                {
                    var nodeName = nodes.Count > 1 ? string.Format("all {0} objects", nodes.Count) : nodes.First().Text;
                    MessageBox.Show("You cannot delete " + nodeName + " in a locked Application Package.", "Delete");
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// The new menu goes into the selected folder, or Guid.Empty when the selection is not a
        /// folder, and into the selection's application package. Guid.Empty back means nothing was
        /// created, and no message is shown. Otherwise the tree reloads so the new row exists
        /// before its rename editor opens.
        /// </summary>
        public async Task NewMenuOnClick(Node selectedNode)
		{
			var contextFolderId = (selectedNode as ServerFolderTreeNode)?.Identifier ?? Guid.Empty;
			var applicationPackageId = selectedNode.ApplicationPackageIdOrEmpty();
			Guid menuIdentifier = await this.progressService.ExecuteWithProgress(presenter.TryCreateNewMenuConfigurationAsync(contextFolderId, applicationPackageId));

			if (menuIdentifier != Guid.Empty)
			{
				await this.ReloadContent();

				this.StartEditNode(selectedNode, menuIdentifier);
			}
		}

		/// <summary>
		/// The folder comes from the node itself when it is a folder, from its parent folder
		/// identifier when it is folder content, and otherwise is Guid.Empty. The form is shown by
		/// whoever handles ShowNewWorkflowForm.
		/// </summary>
		public void NewWorkflowOnClick(Node selectedNode)
		{
			Guid folderIdentifier = selectedNode is ServerFolderTreeNode folder ? folder.Identifier :
			                        selectedNode is FolderContentTreeNode folderContent ? folderContent.FolderIdentifier :
			                        Guid.Empty;

			this.ShowNewWorkflowForm?.Invoke(folderIdentifier, selectedNode.ApplicationPackageIdOrEmpty());
		}


		/// <summary>
		/// Guid.Empty from the presenter means failure and shows an error; on success the reload
		/// must finish before StartEditNode can find the new row.
		/// </summary>
		public async Task NewFolderOnClick(Node selectedNode)
		{
			Guid folderIdentifier = await this.progressService.ExecuteWithProgress(this.presenter.NewFolderAsync(selectedNode));

			if (folderIdentifier != Guid.Empty)
			{
				await this.ReloadContent();

				this.StartEditNode(selectedNode, folderIdentifier);
			}
			else
			{
				MessageBox.Show("Could not create folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public async Task NewApplicationPackageFolderOnClick(Node selectedNode)
		{
			Guid folderIdentifier = await this.progressService.ExecuteWithProgress(this.presenter.NewApplicationPackageFolderAsync(selectedNode));

			if (folderIdentifier != Guid.Empty)
			{
				await this.ReloadContent();

				this.StartEditNode(selectedNode, folderIdentifier);
			}
			else
			{
				MessageBox.Show("Could not create application folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Looks up the row of the parent node and the row whose identifier equals guid, then on
		/// the UI thread expands the parent, selects the new row and opens its label editor. It
		/// must run after a reload, or the new row is not found.
		/// </summary>
		private void StartEditNode(Node selectedNode, Guid guid)
		{
			var advNode = this.serverObjectTreeView.AllNodes.FirstOrDefault(n => n.Tag == selectedNode);

			var node = this.serverObjectTreeView.AllNodes.FirstOrDefault(n =>
			                                                             {
				                                                             if (n.Tag is IdentifiableTreeNode identifiableTreeNode)
					                                                             return identifiableTreeNode.Identifier == guid;
				                                                             return false;
			                                                             });

			this.Invoke(new Action(() =>
			                       {
				                       if (advNode != null)
				                       {
					                       advNode.IsExpanded = true;
				                       }

				                       this.serverObjectTreeView.SelectedNode = node;
				                       // start editing
				                       this.RenameNodeMenuItemOnClick();
			                       }));
		}

		public void RenameNodeMenuItemOnClick()
		{
			this.textBox.BeginEdit();
		}

		/// <summary>
		/// The helper is disposed before the reload, so the reload happens after the duplicate has
		/// been made.
		/// </summary>
		public async Task DuplicateNodeMenuItemOnClick(Node selectedNode)
		{
			using (var importExportHelper = new ExportImportHelper(this.progressService, this.presenter))
			{
				await importExportHelper.DuplicateWorkflow(selectedNode);
			}

			await this.ReloadContent();
		}


		#endregion Buttons

		#region Events

		/// <summary>
		/// With application packages on, a drop that the package service accepts is cancelled when
		/// any dragged menu cannot leave its package. The drop rules then match DragOver: inside a
		/// folder that is neither a subscription nor a package row moves into it, and onto any
		/// top-level row places the nodes beside it. Package ids, a reload, notices and reselection
		/// follow only when the move succeeded.
		/// </summary>
		private async void ServerObjectTreeViewOnDragDrop(object sender, DragEventArgs dragEventArgs)
		{
			if (this.IsApplicationPackage)
			{
				var targetNode = this.serverObjectTreeView.DropPosition.Node?.Tag as Node;

				if (this.applicationPackageService.CanMoveAppPackageOrItsChild(this.dragNodes, targetNode))
				{
					bool moving_menu_out_of_application_package = false;
					foreach (var node in this.dragNodes.Where(node => node is ServerMenuTreeNode))
					{
						bool can_move_menu = await this.applicationPackageService.ApplicationPackagePresenter.CanMoveMenuFromApplicationPackage((node as ServerMenuTreeNode).Identifier);
						if(!can_move_menu)
						{
							/* menu is connected to a workflow inside an application package */
							MessageBox.Show("Make sure all workflows connected with this menu are firstly moved outside of Application Package.",
								"Cannot move menu outside of Application Package.",
								MessageBoxButtons.OK);
							this.dragNodes = null;
							return;
						}
					}
				}
			}

			bool moved = false;
			if (this.serverObjectTreeView.DropPosition.Position == NodePosition.Inside && this.serverObjectTreeView.DropPosition.Node?.Tag is ServerFolderTreeNode item && !(this.serverObjectTreeView.DropPosition.Node.Tag is SubscriptionTreeNode) && !(this.serverObjectTreeView.DropPosition.Node.Tag is ServerApplicationPackageTreeNode))
			{
				moved = await this.progressService.ExecuteWithProgress(this.presenter.MoveNodesAsync(this.dragNodes, item));
			}
			else if (this.serverObjectTreeView.DropPosition.Node != null && this.serverObjectTreeView.DropPosition.Node.Level == 1)
			{
				moved = await this.progressService.ExecuteWithProgress(this.presenter.PlaceNextToNodeAsync(this.dragNodes, this.serverObjectTreeView.DropPosition.Node.Tag as Node));
			}

			if (moved)
			{
				// Runs before the reload, while dragNodes and the drop target still describe this
				// drag.
				var flowServerObjectIdsForReloadEnvironment = await this.ApplyApplicationPackageChanges(this.serverObjectTreeView.DropPosition.Node.Tag as Node);

				await this.ReloadContent();

				foreach (var objectIdentifier in flowServerObjectIdsForReloadEnvironment)
				{
					await this.PublishAsync(new PubSubServerObjectsReloaded(objectIdentifier));
				}

				MakeVisibleAndSelected(this.dragNodes);
			}

			// Cleared on every path that reaches here, so a later DragOver from another source is
			// not mistaken for this one.
			this.dragNodes = null;
		}

		/// <summary>
		/// Reads dragNodes, so it only has meaning while a drop is being handled. Without the
		/// application package feature it returns an empty list. Each dragged server object is
		/// remapped when its package differs from the target's, gets the target package id, and is
		/// listed for reload notices. Each dragged menu gets the target package id too.
		/// </summary>
		public async Task<List<Guid>> ApplyApplicationPackageChanges(Node targetNode)
		{
			var flowServerObjectIdsForReloadContent = new List<Guid>(); 

			if (!this.IsApplicationPackage)
				return flowServerObjectIdsForReloadContent;

			var targetApplicationPackageIdOrEmpty = targetNode.ApplicationPackageIdOrEmpty();

			// set application package id on node
			foreach (var node in this.dragNodes)
			{
				// get item application package
				var nodeApplicationPackageId = node.ApplicationPackageIdOrEmpty();
				// For example, a workflow dragged from a package onto a row outside any package
				// compares a package id with Guid.Empty, so remapping is needed.
				var mappingRequired = nodeApplicationPackageId != targetApplicationPackageIdOrEmpty;

				if (node is ServerObjectTreeNode serverObjectTreeNode)
				{
					// remap connected components
					if (mappingRequired)
						await this.exportImportService.RemappingService.RemapComponents(serverObjectTreeNode, targetNode.ApplicationPackageIdOrEmpty());

					await this.progressService.ExecuteWithProgress(this.applicationPackageService.UpdateApplicationPackageIdForFsoOrWorkflowHeader(targetApplicationPackageIdOrEmpty, serverObjectTreeNode.Identifier));
					flowServerObjectIdsForReloadContent.Add(serverObjectTreeNode.Identifier);
				}

				if (node is ServerMenuTreeNode serverMenuTreeNode)
				{
					// if mapping required insert cross db roles
					if(await this.applicationPackageService.ApplicationPackagePresenter.CanMoveMenuFromApplicationPackage(serverMenuTreeNode.Identifier))
					{ 
						if (mappingRequired)
							await this.exportImportService.RemappingService.MapRoles(serverMenuTreeNode.Identifier, targetApplicationPackageIdOrEmpty);
					}

					await this.progressService.ExecuteWithProgress(this.presenter.UpdateMenuApplicationPackageId(serverMenuTreeNode, targetApplicationPackageIdOrEmpty));
				}
			}

			return flowServerObjectIdsForReloadContent;
		}

		/// <summary>
		/// A null dragNodes means the drag did not start in this tree, and the effect is left as it
		/// is. The target test must stay the same as in ServerObjectTreeViewOnDragDrop, or the
		/// cursor would show a move that the drop does not perform.
		/// </summary>
		private void ServerObjectTreeView_DragOver(object sender, DragEventArgs e)
		{
			if (this.dragNodes == null)
				//In case we're dragging something from another source
				return;

			if ((serverObjectTreeView.DropPosition.Position == NodePosition.Inside && serverObjectTreeView.DropPosition.Node?.Tag is ServerFolderTreeNode && !(serverObjectTreeView.DropPosition.Node.Tag is SubscriptionTreeNode) && !(serverObjectTreeView.DropPosition.Node.Tag is ServerApplicationPackageTreeNode))
				|| (serverObjectTreeView.DropPosition.Node != null && serverObjectTreeView.DropPosition.Node.Level == 1))
			{
				var item = this.serverObjectTreeView.DropPosition.Node?.Tag as Node;
				if (applicationPackageService.CanMoveAppPackageOrItsChild(this.dragNodes, item))
				{
					e.Effect = DragDropEffects.Move;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Drags start only when enabled and with the left button. Subscribed rows, rows under a
		/// subscription and package-setting rows cancel the drag, and so does a fragment, though
		/// only the first dragged node is checked for that.
		/// </summary>
		private void ServerObjectTreeViewOnItemDrag(object sender, ItemDragEventArgs itemDragEventArgs)
		{
			if (!this.AllowDragAndDrop)
				return;

			if (itemDragEventArgs.Button == MouseButtons.Left)
			{
				var treeNodeAdvs = itemDragEventArgs.Item as TreeNodeAdv[];

				if (treeNodeAdvs is null || !treeNodeAdvs.Any())
				{ 
					return;
				}

				// check for subscribed objects
				if (treeNodeAdvs.Any(n => ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(n)))
				{
					return;
				}

				//check for locked packages
				if (treeNodeAdvs.Any(n => n.IsApplicationPackagePackageSetting()))
				{
					return;
				}

				this.dragNodes = new List<TreeNodeAdv>(treeNodeAdvs).Select(n => n.Tag as Node).ToArray();

				var firstDragNode = this.dragNodes.Any() ? this.dragNodes.First() as ServerObjectTreeNode : null;
				if (firstDragNode != null && this.presenter.IsFragment(firstDragNode.Identifier))
				{
					// do not allow drag and drop of fragments
					this.dragNodes = null;
					return;
				}

				// DoDragDrop returns once the async drop handler reaches its first await. Keeping
				// dragNodes on Move lets the rest of that handler use it, and the handler clears
				// it itself.
				if (this.serverObjectTreeView.DoDragDrop(treeNodeAdvs, DragDropEffects.Move) != DragDropEffects.Move)
					this.dragNodes = null;
			}
		}

		/// <summary>
		/// In single-click mode a selection change opens the selected node; rows whose Tag is not
		/// an IdentifiableTreeNode are ignored.
		/// </summary>
		private async void TreeViewOnSelectionChanged(object sender, EventArgs eventArgs)
		{
			if ((this.serverObjectTreeView.SelectedNode?.Tag is IdentifiableTreeNode node) && this.OpenOnSingleClick)
				await this.progressService.ExecuteWithProgress(this.presenter.TryOpenNodeAsync(node));
		}

		private void PresenterOpenObject(OpenObjectEventArgs e)
		{
			 OnOpenServerObject?.Invoke(e);
		}

		private void OnOpenMenu(Guid identifier)
		{
			OpenMenuConfiguration?.Invoke(identifier);
		}

		private void OnPackageOpen(object sender, Guid identifier)
		{
			OpenPackageConfiguration?.Invoke(sender, identifier);
		}

		/// <summary>
		/// Double-click opens only when single-click mode is off, so a node is not opened twice,
		/// and only for the left button.
		/// </summary>
		private async void TreeViewOnNodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs treeNodeAdvMouseEventArgs)
		{
			if (!(treeNodeAdvMouseEventArgs.Node.Tag is IdentifiableTreeNode node) || this.OpenOnSingleClick || treeNodeAdvMouseEventArgs.Button != MouseButtons.Left)
				return;

			await this.progressService.ExecuteWithProgress(this.presenter.TryOpenNodeAsync(node));
		}

		#endregion Events

		/// <summary>
		/// Only folder-content nodes are matched, by identifier, because the reload has replaced
		/// the row objects. Each match is scrolled into view and selected in turn.
		/// </summary>
		private void MakeVisibleAndSelected(IEnumerable<Node> selectedNodes)
		{
			// make nodes visible and selected
			foreach (var selectedNode in selectedNodes.OfType<FolderContentTreeNode>())
			{
				var advNode = this.serverObjectTreeView.AllNodes.FirstOrDefault(x => x.Tag is FolderContentTreeNode node && node.Identifier == selectedNode.Identifier);

				if (advNode != null)
				{
					this.serverObjectTreeView.EnsureVisible(advNode);
					this.serverObjectTreeView.SelectedNode = advNode;
				}
			}
		}

		/// <summary>
		/// Draws a light grey line along the top and bottom of each application package row, across
		/// the control's width less two pixels at each end.
		/// </summary>
		private void ServerObjectTreeView_RowDraw(object sender, TreeViewRowDrawEventArgs e)
		{
			// highlite application package rows
			if (e.Node.Tag is ServerApplicationPackageTreeNode)
			{
				Rectangle r = e.RowRect;
				e.Graphics.DrawLine(Pens.LightGray, new Point(2, r.Y + 1), new Point(this.Width - 2, r.Y + 1));
				e.Graphics.DrawLine(Pens.LightGray, new Point(2, r.Bottom - 1), new Point((this.Width - 2), r.Bottom - 1));
			}
		}

		#region Filter

		/// <summary>
		/// An empty search resets every row to shown and collapsed. Otherwise each top-level row
		/// (Level 1, under the hidden root) is shown by its own text if it is a leaf, or filtered
		/// with its subtree through FilterNode.
		/// </summary>
		private void FilterTree()
		{
			var rootNodes = this.serverObjectTreeView.AllNodes.Where(n => n.Level == 1);

			if (string.IsNullOrEmpty(this.searchTextBox.Text))
			{
				foreach (TreeNodeAdv node in this.serverObjectTreeView.AllNodes)
				{
					node.IsHidden = false;
					node.IsExpanded = false;
				}
			}
			else
			{
				foreach (var rootNode in rootNodes)
				{
					if (rootNode.IsLeaf)
					{
						rootNode.IsHidden = !this.ShouldBeVisible(rootNode.Tag as Node);
					}
					else
					{
						this.FilterNode(rootNode);
					}
				}
			}
		}

		/// <summary>
		/// Returns whether the row stays shown and whether it or a descendant matched, which
		/// decides expansion. A matching folder passes showAlways to its children, so all of them
		/// stay shown. For example, searching "inv" under a folder "Billing" with children
		/// "Invoice" and "Orders" shows Invoice, hides Orders, and shows and expands Billing. A
		/// folder named "Invoices" shows both children but stays collapsed.
		/// </summary>
		private (bool visible, bool load) FilterNode(TreeNodeAdv treeNode, bool showAlways = false)
		{
			var node = treeNode.Tag as Node;

			var isVisible = this.ShouldBeVisible(node);
			if (treeNode.IsLeaf || !treeNode.Children.Any())
			{
				treeNode.IsHidden = !(isVisible || showAlways);
				return (!treeNode.IsHidden, isVisible);
			}

			var anyVisible = false;
			var shouldLoad = false;
			foreach (var child in treeNode.Children)
			{
				var childInfo = this.FilterNode(child, isVisible || showAlways);
				if (childInfo.visible)
					anyVisible = true;

				if (childInfo.load)
					shouldLoad = true;
			}

			treeNode.IsExpanded = shouldLoad;
			treeNode.IsHidden = !(anyVisible || isVisible);
			return (!treeNode.IsHidden, isVisible || shouldLoad);
		}

		/// <summary>
		/// A case-insensitive substring test with the current culture against the row text; rows
		/// without a Node tag never match.
		/// </summary>
		private bool ShouldBeVisible(Node node)
		{
			if (node == null)
				return false;

			return node.Text.Contains(this.searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// The presenter's filter for server objects. Seeded workflows are dropped first when
		/// ExcludeSeeded is set. An OfflineResource metadata value of true shows the object
		/// whatever its type, but only when OfflineResources is in Items. Otherwise the object must
		/// be of a type whose flag is set. bool.Parse throws for any value other than true or
		/// false, ignoring case.
		/// </summary>
		private bool FilterServerObjects(SharedFlowServerObject serverObject)
		{
			if (this.ExcludeSeeded && this.presenter.IsSeedWorkflow(serverObject.Identifier))
			{
				return false;
			}

			var objectType = serverObject.MetaData.Type;

			if ((this.Items & ItemFlags.OfflineResources) == ItemFlags.OfflineResources)
			{
				if (serverObject.MetaData.ApplicationMetaData.ContainsKey("OfflineResource") && bool.Parse(serverObject.MetaData.ApplicationMetaData["OfflineResource"]))
				{
					// we want to show our special case with this is true, even though it is a workflow
					return true;
				}
			}

			if ((this.Items & ItemFlags.UserWorkflows) == ItemFlags.UserWorkflows && objectType == ServerObjectType.UserWorkflow)
				return true;

			if ((this.Items & ItemFlags.MachineWorkflows) == ItemFlags.MachineWorkflows && objectType == ServerObjectType.MachineWorkflow)
				return true;

			if ((this.Items & ItemFlags.Fragments) == ItemFlags.Fragments && objectType == ServerObjectType.Fragment)
				return true;

			return false;
		}

		#endregion Filter

		/// <summary>
		/// Raises ServerObjectDeletedOrLocked so that the handler can close windows showing that
		/// object.
		/// </summary>
		public void CloseNodeWindows(Guid id)
		{
			this.ServerObjectDeletedOrLocked?.Invoke(this, new ObjectItemEventArgs { ObjectIdentifier = id });
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the search box at the top, a two-pixel separator below it, and the tree from y 30
		/// down, with the message label drawn over the tree's upper left. The Controls.Add order
		/// puts the label above the tree until ClearMessage swaps them. Multi selection lets
		/// delete, export and publish act on several rows at once.
		/// </summary>
		private void InitializeComponent()
		{
			this.serverObjectTreeView = new Aga.Controls.Tree.TreeViewAdv();
			this.separatorLine = new ElbeRix.Controls.SolidLineControl();
			this.searchTextBox = new ElbeRix.Controls.SearchTextBox();
			this.messageLabel = new ElbeRix.Controls.ClickThrough.ClickThroughLabel();
			this.textBox = new ElbeRix.Flow.Designer.Controls.ActiveNodeTextBox();
			this.SuspendLayout();
			// 
			// serverObjectTreeView
			// 
			this.serverObjectTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.serverObjectTreeView.BackColor = System.Drawing.Color.White;
			this.serverObjectTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.serverObjectTreeView.ColumnHeaderHeight = 0;
			this.serverObjectTreeView.Cursor = System.Windows.Forms.Cursors.Default;
			this.serverObjectTreeView.DefaultToolTipProvider = null;
			this.serverObjectTreeView.DragDropMarkColor = System.Drawing.Color.Black;
			this.serverObjectTreeView.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.serverObjectTreeView.FullRowSelect = true;
			this.serverObjectTreeView.FullRowSelectActiveColor = System.Drawing.SystemColors.Highlight;
			this.serverObjectTreeView.FullRowSelectInactiveColor = System.Drawing.Color.Empty;
			this.serverObjectTreeView.LineColor = System.Drawing.SystemColors.ControlDark;
			this.serverObjectTreeView.Location = new System.Drawing.Point(0, 30);
			this.serverObjectTreeView.Model = null;
			this.serverObjectTreeView.Name = "serverObjectTreeView";
			this.serverObjectTreeView.NodeControls.Add(this.textBox);
			this.serverObjectTreeView.NodeFilter = null;
			this.serverObjectTreeView.RowHeight = 40;
			this.serverObjectTreeView.SelectedNode = null;
			this.serverObjectTreeView.SelectionMode = Aga.Controls.Tree.TreeSelectionMode.Multi;
			this.serverObjectTreeView.ShowLines = false;
			this.serverObjectTreeView.ShowNodeToolTips = true;
			this.serverObjectTreeView.ShowPlusMinus = false;
			this.serverObjectTreeView.Size = new System.Drawing.Size(191, 308);
			this.serverObjectTreeView.TabIndex = 0;
			this.serverObjectTreeView.Text = "treeView";
			// 
			// separatorLine
			// 
			this.separatorLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.separatorLine.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.separatorLine.Location = new System.Drawing.Point(0, 26);
			this.separatorLine.Name = "separatorLine";
			this.separatorLine.Size = new System.Drawing.Size(193, 2);
			this.separatorLine.TabIndex = 5;
			this.separatorLine.Text = "separatorLine";
			// 
			// searchTextBox
			// 
			this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.searchTextBox.BackColor = System.Drawing.Color.White;
			this.searchTextBox.Location = new System.Drawing.Point(0, 1);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.Size = new System.Drawing.Size(191, 24);
			this.searchTextBox.TabIndex = 4;
			// 
			// messageLabel
			// 
			this.messageLabel.AutoSize = true;
			this.messageLabel.BackColor = System.Drawing.Color.White;
			this.messageLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.messageLabel.ForeColor = System.Drawing.Color.DimGray;
			this.messageLabel.Location = new System.Drawing.Point(3, 38);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(90, 13);
			this.messageLabel.TabIndex = 3;
			this.messageLabel.Text = "No server content";
			// 
			// textBox
			// 
			this.textBox.ActiveIdentifier = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.textBox.DataPropertyName = "Text";
			this.textBox.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBox.IncrementalSearchEnabled = true;
			this.textBox.LeftMargin = 3;
			this.textBox.ParentColumn = null;
			this.textBox.UseCompatibleTextRendering = true;
			// 
			// ServerContentPickerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.separatorLine);
			this.Controls.Add(this.searchTextBox);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.serverObjectTreeView);
			this.Name = "ServerContentPickerControl";
			this.Size = new System.Drawing.Size(191, 338);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
