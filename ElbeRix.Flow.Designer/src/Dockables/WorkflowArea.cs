/*
 * Runs the designer's document area: it owns the side panels (elements, error list, find list,
 * canvas navigator, package metadata) and opens application and module versions as tabs in the
 * main dock panel. OpenApplication reloads component and variable state and fetches metadata and
 * design data through the studio API. In edit mode it merges autosaved content, then builds a
 * workflow or module editor, wraps it in a FlowCanvasDockable and fills it through
 * UpdateEditorContent before showing it. Whenever the active document changes, the side panels are
 * rebound to the front tab's editor or cleared. The save, version-switch, rename, restore and
 * new-object paths all dereference the presenter created in ProvideSession, so a session must be
 * provided before any of them run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Debugging;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.ServerContentNode;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;
using PublishSubscribe.Extension;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Dockables
{
	internal class WorkflowArea : ISessionDependentObject
	{
		private readonly DockPanel _mainDockPanel;
		private readonly ProgressService _progressService;
		private readonly string _webClientUrl;
		private readonly string _windowsClientUrl;
		private readonly IUserInfoService _userInfoService;
		private readonly MainForm _mainForm;
		private DebuggingService _debuggingService;
		private FlowElementsDockable _flowElements;
		private FlowErrorListDockable _flowErrorListDockable;
		private FlowFindListDockable _flowFindListDockable;
		private FlowCanvasNavigatorDockable _flowCanvasNavigator;
		/// <summary>
		/// Metadata side panel for application packages; it is shown only for package configuration
		/// documents and gets its branding presenter from the package tab opened last.
		/// </summary>
		private FlowApplicationPackageMetadataDockable FlowApplicationPackageMetadataView;
		private WorkflowDocumentPresenter _presenter;

		/// <summary>
		/// Null whenever the front document is not a canvas tab, for example a menu or package
		/// configuration document; every caller uses null-propagation so that case does nothing.
		/// </summary>
		private FlowCanvasDockable FrontmostDocument => _mainDockPanel.ActiveDocument as FlowCanvasDockable;

		public FlowCanvasDockable CurrentTab => _mainDockPanel.ActiveDocument as FlowCanvasDockable;

		public ElbeRix.Flow.Designer.Controls.WorkflowModel.WorkflowModelControl CurrentEditor => CurrentTab?.WorkflowEditor;
		public WorkflowEditorTag CurrentTag => CurrentEditor?.Tag as WorkflowEditorTag;
		public FlowDockContentCloseService FlowDockContentCloseService { get; }

		private readonly IApplicationPackageService _applicationPackageService;
		private readonly ICanvasItemDependencyCalculator canvasItemDependencyCalculator;
		/// <summary>
		/// Written only by OnNewVersionStarted from a tab's NewVersionStarted event.
		/// </summary>
		private Guid currentObjectIdentifier;
		private Guid currentVersionIdentifier;
		/// <summary>
		/// Copied into each new workflow editor and changed for all open editors by
		/// SetRuntimeEvaluation; when false, ActiveDocumentAsWorkflow skips the problem search and
		/// shows an empty error list.
		/// </summary>
		private bool _runtimeEvaluation = true;

		public Autosaver Autosaver { get; }

		/// <summary>
		/// The side panels are created here, once, and the same instances are reused by Show, Reset
		/// and layout restoring; the presenter and debugging service stay null until ProvideSession
		/// runs.
		/// </summary>
		public WorkflowArea(MainForm mainForm, DockPanel mainDockPanel, ProgressService progressService, string webClientUrl, string windowsClientUrl, IUserInfoService userInfoService, Autosaver autosaver)
		{
			_mainForm = mainForm;
			_mainDockPanel = mainDockPanel;
			_progressService = progressService;
			_webClientUrl = webClientUrl;
			_windowsClientUrl = windowsClientUrl;
			_userInfoService = userInfoService;
			Autosaver = autosaver;

			SessionHandler.Current.RegisterSessionDependentObject(this);

			_mainForm.OpenWorkflow += TryOpenServerObject;

			InitialDockables();

			// The close service must exist before the subscription below, because the deleted-node
			// handler calls into it.
			FlowDockContentCloseService =  new FlowDockContentCloseService(_mainDockPanel);
			// The message payload is not inspected; the close service decides on its own which
			// dock contents to close.
			this.Subscribe<PubSubServerContentNodeDeleted>(CloseDockContentsForDeletedObjects);

			// One package service is built with the local feature flags and handed to every tab
			// this class creates.
			_applicationPackageService = new ApplicationPackageService(_progressService, new ApplicationPackageConfigurationPresenter(), FeatureSet.Local.GetFeatureFlags());

			canvasItemDependencyCalculator = new CanvasItemDependencyCalculator();
		}

		public bool CloseCancelled { get; set; }

		/// <summary>
		/// Fallback content when the server has no design data: an empty-input, empty-output
		/// workflow with a blank icon and an empty localized title.
		/// </summary>
		private string GenerateEmptyWorkflow(FlowAppReference appref)
		{
			return ModelSerializer.InitialWorkflowContent(SharedWorkflowOutputType.Empty, SharedPredefinedWorkflowInput.Empty, new WorkflowProperties { IconStringName = "", Title = new DesignerLocalizedString(), Type = ServerObjectType.Workflow });
		}

		private bool IsAlreadyOpen(FlowAppReference appref)
		{
			// Matching relies on FlowAppReference.Equals, so two references open the same tab only
			// when they compare equal, including their version.
			return OpenDocumentDockables.Any(d => d.AppReference.Equals(appref));
		}

		private void MakeActiveTab(FlowAppReference appref)
		{
			OpenDocumentDockables.FirstOrDefault(d => d.AppReference.Equals(appref))?.Activate();
		}

		public bool CanSaveFrontmost()
		{
			// False when no canvas tab is in front, so the save command stays disabled for menu
			// and package documents.
			return FrontmostDocument?.IsDirty ?? false;
		}

		public void SaveFrontmost()
		{
			FrontmostDocument?.StartSave();
		}

		public void CommitFrontmost()
		{
			FrontmostDocument?.StartCommit();
		}

		private bool ShowIfAlreadyOpen(FlowAppReference appref)
		{
			if (IsAlreadyOpen(appref))
			{
				MakeActiveTab(appref);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Exceptions anywhere in the sequence end in an error message box instead of propagating
		/// to the caller.
		/// </summary>
		public async Task OpenApplication(FlowAppReference appref, IStudioApiClient apiClient, IConnectorApiClient connectorApiClient, ComponentStateManager componentStateManager, VariableStateManager variableStateManager)
		{
			// This method opens up an an app version, which could either be :
			// The latest committed one
			// An earlier committed one (in read-only mode)
			// The latest uncommitted version (in read-write mode)

			// To open an uncommitted version, 'Edit' has to be set. Note that this must be set to false whe clicking on an uncommitted version in
			// the diff screen. Dates of versions will always reflect the last modified date.

			if (ShowIfAlreadyOpen(appref))
			{
				// An already open tab is only activated; no state is reloaded.
				return;
			}

			try
			{
				// The dependencyState must always be up-to-date during development
				await componentStateManager.Reload(appref.OrgId, appref.PackageId);
				// Variables are reloaded per organisation, whereas components are reloaded per
				// package.
				await variableStateManager.Reload(appref.OrgId);

				// Both sources start as the live state managers; only a committed historical view
				// swaps the component source for a frozen one below.
				IComponentSource mainComponentSource = componentStateManager;
				IVariablesSource variableSource = variableStateManager;

				var app = await apiClient.GetApplicationMetadata(appref);
				var appName = app.name;
				VersionData versionData = null;
				var versionNumber = "";

				// An empty user id skips the lookup entirely, and a lookup with no result falls
				// back to UserInfo.Unknown, so lastSaveUser is never null here.
				var lastSaveUser = app.mainBranch.LastSaveUserId == Guid.Empty ? 
					UserInfo.Unknown :
					(await _userInfoService.GetUserInfo(appref.OrgId, app.mainBranch.LastSaveUserId)).Otherwise(UserInfo.Unknown);

				// In edit mode the reference is rebound to the head version, so the open-tab check
				// has to be repeated with the new version id; the first check used whatever
				// version the caller passed.
				if (appref.Edit)
				{
					// Edit latest uncommitted version
					appref = appref.WithAppVersion(app.mainBranch.headVersionId);
					versionNumber = app.mainBranch.HeadVersionNumber;

					if (ShowIfAlreadyOpen(appref))
					{
						// Race; better to return early
						return;
					}
				}
				else
				{
					// Since we will not be in edit mode, we must view a committed version
					versionData = await CreateVersionData(apiClient, appref, app);
					// For the head version CreateVersionData reports IsCommitted false, so the
					// live component source is kept.
					versionNumber = versionData.VersionNumber;

					// Create a static component source based on dependencies
					if (versionData.IsCommitted)
					{
						// A committed version shows components as they were when it was committed,
						// taken from the version's asset list.
						mainComponentSource = await CreateHistoricalVersionComponentSource(apiClient, componentStateManager, appref, versionData);
					}
				}

				// Design data is optional; when it is missing the content falls back to an empty
				// workflow and the ETag to an empty value.
				var designData = await _progressService.ExecuteWithProgress(apiClient.GetDesignData(appref));

				var workflowContentStringMaybe = designData.Select(d => Encoding.UTF8.GetString(d.Content));
				var workflowContentString = workflowContentStringMaybe.Otherwise(() => GenerateEmptyWorkflow(appref));

				var etag = designData.SelectOrEmpty(d => d.ETag);
				var serverContent = new ETagged<string>(workflowContentString, etag);
				var dirty = false;

				if (appref.Edit)
				{
					// The autosaver may hand back locally autosaved text instead of the server
					// text; if, say, the server holds content A and the autosave holds B, the tab
					// opens with B and is marked dirty.
					serverContent = Autosaver.Get(appref, serverContent, app.mainBranch.LastSavedDate, lastSaveUser.Name);
					dirty = serverContent.Data != workflowContentString;
				}

				// The tag carries the app id and version that later lookups (UpdateEditor, rename,
				// delete, version toggling) match against.
				var tag = new WorkflowEditorTag
				{
					Name = appName,
					VersionIdentifier = appref.AppVersion,
					Identifier = appref.AppId
				};

				Either<WorkflowModelControl, ModuleEditorControl> editor;
				// Modules get a module editor (right side of the Either); everything else gets a
				// workflow canvas (left side).
				if (appref.Type == FlowAppReference.ItemType.Module)
				{
					var moduleEditor = new ModuleEditorControl
					{
						Dock = DockStyle.Fill
					};
					moduleEditor.ShowErrors += ModuleEditor_ShowErrors;
					editor = (Either<WorkflowModelControl, ModuleEditorControl>)moduleEditor;
				}
				else
				{
					// The header receives fresh random ids at construction, and the editor starts
					// with the area's current runtime-evaluation setting.
					var workflowEditor = new WorkflowModelControl(
							isMachineWorkflow: false,
							mainDockPanel: _mainDockPanel,
							realignableFormMessageHandler: NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>(),
							editorTag: tag,
							isComponent: appref.IsComponent)
					{
						WorkflowHeader = new WorkflowHeader
						{
							VersionId = Guid.NewGuid(),
							Id = Guid.NewGuid().ToString(),
						},

						FileName = appName,
						Dock = DockStyle.Fill,
						RuntimeEvaluation = _runtimeEvaluation
					};
					workflowEditor.SetupSwimlanes(new List<Swimlane>());
					// These handlers only act while this editor is the one bound to the error
					// list, so background tabs cannot overwrite it.
					workflowEditor.ShowErrors += EditorShowErrors;
					workflowEditor.HintItem += EditorHintErrorItem;
					workflowEditor.TryOpenVersion += TryOpenServerVersion;
					workflowEditor.ObjectCanvas.IsRevisionAware = false;
					editor = (Either<WorkflowModelControl, ModuleEditorControl>)workflowEditor;
				}

				// The tab's presenter receives the ETag, version data and last-save user that were
				// resolved above.
				var tab = CreateFlowCanvasDockableTab(appref, editor, versionNumber, new AppEditorPresenter(_userInfoService, apiClient, appref, versionNumber, app.mainBranch.LastSavedDate, lastSaveUser, etag, versionData, componentStateManager, variableStateManager));
				// The chosen content (autosaved or server) is passed as an already completed task,
				// so the progress wrapper inside UpdateEditorContent returns at once; raw-source
				// repair mode is off.
				await UpdateEditorContent(tab, editor, versionNumber, new OpenObjectEventArgs(appref.AppId, appref.AppVersion, appName, 0, Task.FromResult(serverContent.Data), appref.Edit), apiClient, connectorApiClient, mainComponentSource, variableSource, dirty, false);

				// The editor may have been open in the meantime; selecting a menu item twice can cause this race
				if (ShowIfAlreadyOpen(appref))
				{
					return;
				}

				// The tab is shown only after its content is loaded, so a failure earlier leaves
				// no half-filled tab open.
				tab.Show(_mainDockPanel, DockState.Document);

				// Only workflow canvases are centered, on their first initial-step item if one
				// exists; module editors skip this.
				if (editor.Left().TryGetValue(out var wmc))
				{
					var start = wmc.ObjectCanvas.Items.OfType<InitialStepItem>().FirstOrDefault();
					if (start != null)
					{
						wmc.ObjectCanvas.CenterOnItem(start);
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ModuleEditor_ShowErrors(
			object sender,
			IReadOnlyCollection<CodeProblem> e)
		{
			// Only the module editor currently bound to the error list may replace the problems,
			// so errors from a background tab are ignored.
			if (sender == _flowErrorListDockable.ModuleEditor)
			{
				_flowErrorListDockable.Problems = e;
			}
		}

		/// <summary>
		/// Builds the version description used for read-only views: the head version is described
		/// from branch metadata as uncommitted with no assets and an empty user name, while any
		/// other version is fetched from the server and marked committed.
		/// </summary>
		private async Task<VersionData> CreateVersionData(
			IStudioApiClient apiClient,
			FlowAppReference appref,
			ApplicationDto app)
		{
			if (appref.AppVersion == app.mainBranch.headVersionId)
			{
				return new VersionData(
					appref.AppId,
					appref.AppVersion,
					app.mainBranch.HeadVersionNumber,
					"",
					app.mainBranch.LastSavedDate,
					app.mainBranch.LastSaveUserId,
					"",
					new List<VersionReference>(),
					false);
			}

			var firstVersion = await apiClient.GetVersionInfo(appref);
			var userName = "Unknown User";

			try
			{
				// A failing lookup, a null user or a null name all leave the name as "Unknown
				// User".
				userName = 
					(await apiClient.GetUserInfo(appref.OrgId, firstVersion.createdBy))?.name ??
					userName;
			}
			catch
			{ }

			return new VersionData(
				appref.AppId,
				appref.AppVersion,
				firstVersion.number,
				firstVersion.comment,
				firstVersion.timestamp,
				firstVersion.createdBy,
				userName,
				firstVersion.assets.Select(c => new VersionReference(c.Id, c.VersionId)).ToList(),
				true);
		}

		/// <summary>
		/// Freezes the component list at a historical version by fetching version info for each
		/// asset the version references and pairing it with the component's current identity data
		/// (name, color, ids, module flag).
		/// </summary>
		private async Task<IComponentSource> CreateHistoricalVersionComponentSource(
			IStudioApiClient apiClient,
			IComponentSource mainComponentSource,
			FlowAppReference appref,
			VersionData historicalVersion)
		{
			var versions = await apiClient.GetVersionInfo(appref.OrgId, historicalVersion.Assets.Select(c => (c.Id, c.Version)));
			var components = mainComponentSource.GetAvailableComponents(appref.OrgId, appref.PackageId).ToDictionary(c => c.Id, c => c);

			var historicalComponents = new List<Asset>();

			foreach (var version in versions)
			{
				// Assets whose component is no longer available in the package are dropped from
				// the historical list.
				if (!components.TryGetValue(version.itemId, out var component))
				{
					continue;
				}

				// Version-specific fields come from the historical record; an empty result type
				// becomes "any", and a version counts as erroneous when its error count is above
				// zero.
				historicalComponents.Add(new Asset(
						component.Name,
						component.Color,
						component.Id,
						component.PackageId,
						component.HeadVersionId,
						component.MainBranchId,
						version.versionId,
						version.number,
						version.comment,
						version.timestamp,
						Array.Empty<ComponentUsage>(),
						"{}",
						string.IsNullOrEmpty(version.resultType) ? "any" : version.resultType,
						version.Errors > 0,
						component.IsModule));
			}

			return new StaticComponentSource(appref.OrgId, appref.PackageId, historicalComponents);
		}

		/// <summary>
		/// An auto-hidden find list is made the active auto-hide content first so that it slides
		/// out before it takes focus.
		/// </summary>
		public void ShowSearch()
		{
			//Show focus!
			if (DockHelper.IsDockStateAutoHide(_flowFindListDockable.DockState))
			{
				_mainDockPanel.ActiveAutoHideContent = _flowFindListDockable;
			}

			_flowFindListDockable.Focus();
		}

		private void CloseDockContentsForDeletedObjects(PubSubServerContentNodeDeleted pubSubServerContentNodeDeleted)
		{
			FlowDockContentCloseService.CloseDockContentsForDeletedObjects();
		}

		/// <summary>
		/// Reloads content for the open editor of that object with the dirty flag left false.
		/// </summary>
		public async Task FlowServerContentDockableReloadServerObject(Guid serverObjectIdentifier)
		{
			await UpdateEditor(serverObjectIdentifier);
		}

		private void InitialDockables()
		{
			// Side panels are created without close buttons so they cannot be closed by the user;
			// the error and find lists are further restricted to the bottom area.
			_flowElements = new FlowElementsDockable { CloseButtonVisible = false };
			_flowElements.ComponentOpened += FlowElements_ComponentOpened;
			_mainDockPanel.ActiveDocumentChanged += MainDockPanelOnActiveDocumentChanged;

			_flowErrorListDockable = new FlowErrorListDockable { CloseButtonVisible = false, AllowEndUserDocking = false, DockAreas = DockAreas.DockBottom };
			_flowErrorListDockable.ErrorDoubleClick += FlowErrorListDockableOnFlowErrorDoubleClick;

			_flowFindListDockable =
				new FlowFindListDockable
				{
					CloseButtonVisible = false,
					AllowEndUserDocking = false,
					DockAreas = DockAreas.DockBottom
				};
			_flowFindListDockable.ResultDoubleClick += FlowFindListDockableOnResultDoubleClick;

			_flowCanvasNavigator =
				new FlowCanvasNavigatorDockable
				{
					CloseButtonVisible = false,
					AllowEndUserDocking = false,
					DockAreas = DockAreas.DockLeft
				};

			FlowApplicationPackageMetadataView = new FlowApplicationPackageMetadataDockable(
					NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedApplicationPackageBasic>>());

			// Auto-hide panels can slide over the canvas, so the front canvas is invalidated
			// whenever the active auto-hide panel changes.
			_mainDockPanel.ActiveAutoHideContentChanged += RedrawFrontmostEditor;
		}

		private void FlowElements_ComponentOpened(object sender, FlowAppReference e)
		{
			_mainForm.Open(e);
		}

		private async void FlowServerContentDockable_ReloadMenus(object sender, EventArgs e)
		{
			// Only a menu configuration document in front is reloaded; any other front document is
			// ignored.
			if (_mainDockPanel.ActiveDocument is FlowMenuConfigurationDockable ad)
			{
				await ad.ReloadServerContent();
			}
		}

		private void FlowFindListDockableOnResultDoubleClick(object sender, CanvasItem canvasItem)
		{
			// Highlights the double-clicked result in the front workflow editor and does nothing
			// when no workflow canvas is in front.
			FrontmostWorkflowEditor?.HighlightItem(canvasItem);
		}

		private void RedrawFrontmostEditor(object sender, EventArgs eventArgs)
		{
			FrontmostWorkflowEditor?.ObjectCanvas.Invalidate();
		}

		private void OnOpenMenuConfiguration(Guid identifier)
		{
			// Marshalled onto the UI thread with Invoke because dock contents may only be touched
			// there.
			_mainForm.Invoke(new Action(() =>
			{
				// Menu tabs are identified by the Guid stored in Tag, which the rename and delete
				// handlers later cast back.
				var open = _mainDockPanel.Documents.OfType<FlowMenuConfigurationDockable>().FirstOrDefault(x => x.Tag is Guid g && g == identifier);
				if (open != null)
				{
					open.DockHandler.Activate();
					return;
				}

				// The empty-id check comes after the lookup, so an already open tab is still
				// activated; only creating a new one is refused.
				if (identifier == Guid.Empty)
				{
					Logger.Log("Tried to open a menu with an empty GUID. Probably session is lost. ");
					return;
				}

				open = new FlowMenuConfigurationDockable();
				open.UpdateSidePanels += async (o, args) => { await ReloadSidePanels(); };
				open.Tag = identifier;
				open.OpenServerObject += TryOpenServerObject;
				open.Show(_mainDockPanel, DockState.Document);
			}));
		}

		private void OnOpenPackageConfiguration(object sender, Guid identifier)
		{
			// Same open-or-activate pattern as menus, but matched on the package identifier; the
			// empty-id check again guards only creation.
			_mainForm.Invoke(new Action(() =>
			{
				var open = _mainDockPanel.Documents.OfType<FlowApplicationPackageConfigurationDockable>().FirstOrDefault(x => x.ApplicationPackageIdentifier == identifier);
				if (open != null)
				{
					open.DockHandler.Activate();
					return;
				}

				if (identifier == Guid.Empty)
				{
					Logger.Log("Tried to open a package with an empty GUID. Probably session is lost. ");
					return;
				}

				open = new FlowApplicationPackageConfigurationDockable(identifier, NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedApplicationPackageBasic>>());

				open.Tag = identifier;
				open.Show(_mainDockPanel, DockState.Document);
				// Only a newly opened package tab rebinds the metadata view's branding presenter;
				// activating an existing one leaves the binding unchanged.
				FlowApplicationPackageMetadataView.SetBrandingPresenter(open.BrandingPresenter);
			}));
		}

		public void Show()
		{
			// Each panel is docked at its default place the first time it is shown and merely
			// re-shown afterwards.
			if (!_mainDockPanel.Contents.Contains(_flowElements))
			{
				_flowElements.Show(_mainDockPanel, DockState.DockLeft);
			}
			else
			{
				_flowElements.Show();
			}

			if (!_mainDockPanel.Contents.Contains(_flowCanvasNavigator))
			{
				// A new pane is created for the elements panel, and the navigator is shown at the
				// bottom of that pane, taking 0.2 of its height.
				var inspectorPane = _mainDockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(_flowElements, DockState.DockLeft, true);
				_flowCanvasNavigator.Show(inspectorPane, DockAlignment.Bottom, 0.2);
			}
			else
			{
				_flowCanvasNavigator.Show();
			}

			if (!_mainDockPanel.Contents.Contains(_flowFindListDockable))
			{
				// The find and error lists start auto-hidden along the bottom edge.
				_flowFindListDockable.Show(_mainDockPanel, DockState.DockBottomAutoHide);
			}
			else 
			{ 
				_flowFindListDockable.Show(); 
			}

			if (!_mainDockPanel.Contents.Contains(_flowErrorListDockable))
			{
				_flowErrorListDockable.Show(_mainDockPanel, DockState.DockBottomAutoHide);
			}
			else
			{
				_flowErrorListDockable.Show();
			}
		}

		public void ShowHideSidePanels(bool show)
		{
			// Only the elements panel and the navigator are toggled; the bottom panels keep their
			// state.
			if (show)
			{
				_flowElements.Show();
				_flowCanvasNavigator.Show();
			}
			else
			{
				_flowElements.Hide();
				_flowCanvasNavigator.Hide();
			}
		}

		/// <summary>
		/// Detaching each panel from the dock panel makes the following Show re-dock it at its
		/// default position, and calling the active-document handler afterwards rebinds the panels
		/// to the current tab.
		/// </summary>
		public void Reset()
		{
			if (_mainDockPanel.Contents.Contains(_flowElements))
			{
				_flowElements.DockPanel = null;
			}

			if (_mainDockPanel.Contents.Contains(_flowErrorListDockable))
			{
				_flowErrorListDockable.DockPanel = null;
			}

			if (_mainDockPanel.Contents.Contains(_flowFindListDockable))
			{
				_flowFindListDockable.DockPanel = null;
			}

			if (_mainDockPanel.Contents.Contains(_flowCanvasNavigator))
			{
				_flowCanvasNavigator.DockPanel = null;
			}

			Show();
			MainDockPanelOnActiveDocumentChanged(null, null);
		}

		/// <summary>
		/// Maps a saved layout entry to the matching side-panel instance by full type name; any
		/// other string, including document entries, yields null.
		/// </summary>
		public IDockContent GetContentFromPersistString(string persistString)
		{
			if (persistString == typeof(FlowElementsDockable).ToString()) return _flowElements;
			if (persistString == typeof(FlowErrorListDockable).ToString()) return _flowErrorListDockable;
			if (persistString == typeof(FlowFindListDockable).ToString()) return _flowFindListDockable;
			if (persistString == typeof(FlowCanvasNavigatorDockable).ToString()) return _flowCanvasNavigator;
			if (persistString == typeof(FlowApplicationPackageMetadataDockable).ToString()) return FlowApplicationPackageMetadataView;

			return null;
		}

		/// <summary>
		/// Returns canvas tabs followed by menu configuration tabs; package configuration documents
		/// are not included.
		/// </summary>
		public List<DockContent> GetDocuments()
		{
			var flowCanvasDockables = _mainDockPanel.Documents.OfType<FlowCanvasDockable>();
			var flowMenuConfigurationDockables = _mainDockPanel.Documents.OfType<FlowMenuConfigurationDockable>();
			return flowCanvasDockables.Union(flowMenuConfigurationDockables.Cast<DockContent>()).ToList();
		}

		/// <summary>
		/// Prefers a canvas tab, then a menu tab; any other front document gives null.
		/// </summary>
		public DockContent GetActiveDocument()
		{
			DockContent dockContent = _mainDockPanel.ActiveDocument as FlowCanvasDockable;
			dockContent ??= _mainDockPanel.ActiveDocument as FlowMenuConfigurationDockable;
			return dockContent;
		}

		public async Task ReloadContent()
		{
		}

		private void TryOpenServerObject(OpenObjectEventArgs e)
		{
		}

		private void OnNewVersionStarted(object sender, StartEditArgs e)
		{
			currentObjectIdentifier = e.Identifier;
			currentVersionIdentifier = e.VersionIdentifier;
		}

		private async void FlowServerContentDockableOnServerObjectRenamed(object sender, ObjectItemEventArgs objectItemEventArgs)
		{
			// Every canvas tab of the renamed object is retitled with the presenter's display name
			// for the version that tab shows.
			var tabs = _mainDockPanel.Contents.OfType<FlowCanvasDockable>()
				.Where(t => t.WorkflowEditor?.Tag is WorkflowEditorTag a && a.Identifier == objectItemEventArgs.ObjectIdentifier);
			foreach (var t in tabs)
			{
				string title = await _presenter.ObjectDisplayNameOrNullAsync(((WorkflowEditorTag) t.WorkflowEditor.Tag).Identifier,
					((WorkflowEditorTag) t.WorkflowEditor.Tag).VersionIdentifier);
				t.TabText = title;
			}

			foreach (var menu in _mainDockPanel.Contents.OfType<FlowMenuConfigurationDockable>().Where(t => (Guid) t.Tag == objectItemEventArgs.ObjectIdentifier))
			{
				menu.UpdateTexts();
			}

			await ReloadSidePanels();
		}

		private void FlowServerContentDockableOnServerObjectDeleted(object sender, ObjectItemEventArgs objectItemEventArgs)
		{
			// The queries are lazy and re-evaluated on each Any and First call, so a tab that has
			// closed drops out of the next pass of the loop.
			var tabs = _mainDockPanel.Contents.OfType<FlowCanvasDockable>()
				.Where(t => t.WorkflowEditor?.Tag is WorkflowEditorTag a && a.Identifier == objectItemEventArgs.ObjectIdentifier);
			while (tabs.Any())
			{
				tabs.First().Close();
			}

			var menus = _mainDockPanel.Contents.OfType<FlowMenuConfigurationDockable>().Where(x => (Guid)x.Tag == objectItemEventArgs.ObjectIdentifier);
			while (menus.Any())
			{
				menus.First().Close();
			}

			// Package tabs are tested for a null Tag before the cast, unlike menu tabs.
			var packages = _mainDockPanel.Contents.OfType<FlowApplicationPackageConfigurationDockable>().Where(x => x.Tag != null && (Guid)x.Tag == objectItemEventArgs.ObjectIdentifier);
			while (packages.Any())
			{
				packages.First().Close();
			}
		}

		private void FlowErrorListDockableOnFlowErrorDoubleClick(
			object sender,
			FlowErrorListDockable.ErrorListViewDoubleClickEventArgs args)
		{
			// probably a workflow error
			if (args.Problem is WorkflowProblem workflowProblem)
			{
				// Problems that carry a search condition start a search in the find list instead
				// of highlighting a single item.
				if (workflowProblem.SearchCondition == null)
				{
					FrontmostWorkflowEditor?.HighlightItem(workflowProblem.ImageItemOrNull);
				}
				else
				{
					_flowFindListDockable.SearchForTerm(workflowProblem.SearchCondition);
				}
			}

			if (args.Problem is CodeProblem codeProblem)
			{
				// Code problems are forwarded to the front module editor, which locates them
				// itself.
				FrontmostModuleEditor?.HighlightProblem(codeProblem);
			}
		}

		/// <summary>
		/// Fills a tab's editor from the content task in args: workflow editors first get their
		/// connector provider, package-scoped component source, module loader and
		/// organisation-scoped variables, then load content; module editors deserialize the module
		/// and bind its source.
		/// </summary>
		private async Task UpdateEditorContent(
			FlowCanvasDockable tab,
			Either<WorkflowModelControl, ModuleEditorControl> editor,
			string versionNumber,
			OpenObjectEventArgs args,
			IStudioApiClient apiClient,
			IConnectorApiClient connectorApiClient,
			IComponentSource componentSource,
			IVariablesSource variableSource,
			bool shouldOpenDirty,
			bool loadSourceCodeOnly = false)
		{
			// Awaited under the progress service; when OpenApplication calls this, the task has
			// already completed.
			var serverData = await _progressService.ExecuteWithProgress(args.DataLoadAsyncTask);
			var activeEnvironmentVariableSource = new OrganizationVariableSource(variableSource, tab.AppReference.OrgId);
			var name = args.Name;

			if (editor.Left().TryGetValue(out var wmc))
			{
				var workflowTag = wmc.WorkflowEditorTag;
				// The sources are rebound before the content is loaded, so the load sees the
				// component, module and variable sources of this tab.
				await wmc.UpdateConnectorProvider(tab.AppReference.OrgId, connectorApiClient);
				// Note that the presenter has no knowledge of environment; thus it must be 'baked in' to the source
				wmc.UpdateComponentSource(new PackageComponentSource(tab.AppReference.OrgId, tab.AppReference.PackageId, componentSource));
				wmc.UpdateModuleLoader(new ModuleLoader(apiClient, tab.AppReference.OrgId));
				wmc.UpdateVariableSource(activeEnvironmentVariableSource);
				wmc.IsComponent = tab.AppReference.IsComponent;

				var updateHelper = new UpdateHelper(_progressService, _presenter);
				if (loadSourceCodeOnly)
				{
					// Repair mode loads the raw source instead of the parsed model.
					wmc.InRepairMode = true;
					updateHelper.UpdateRawSourceCodeInEditor(wmc, workflowTag, serverData);
				}
				else
				{
					await updateHelper.UpdateContentInEditor(wmc, workflowTag, serverData, isDirty: false);
				}

				// The caller's dirty flag is combined with the editor's own state after the content
				// update, so for workflow editors the autosave-based flag passed in still applies.
				shouldOpenDirty = shouldOpenDirty || wmc.IsDirty;

				// Components and the error list are refreshed only after the new content is in
				// place, because both depend on it.
				await wmc.UpdateComponents();
				await wmc.UpdateErrorList();
				// Editability follows the Locked flag of the arguments.
				wmc.IsEditable = args.Locked;
			}
			else if (editor.Right().TryGetValue(out var menu))
			{
				var module = ModelSerializer.DeserializeModule(serverData);
				menu.Bind(name, module.Source, activeEnvironmentVariableSource);
				menu.UpdateErrorList();
			}

			// Editable tabs take the plain name; read-only tabs get a lock prefix and version,
			// e.g. name "Orders" and version "3" become "🔒 Orders (v3)", which replaces the title
			// set in CreateFlowCanvasDockableTab.
			if (tab.AppReference.Edit)
			{
				tab.Text = name;
			}
			else
			{
				tab.TabText = "🔒 " + name + " (v" + versionNumber + ")";
			}

			// The dirty flag is applied last, after the content load, which could otherwise change
			// it.
			editor.Switch(
				w => w.IsDirty = shouldOpenDirty,
				m => m.IsDirty = shouldOpenDirty);

			// Menu buttons are updated after the dirty flag is set so they reflect it.
			await tab.UpdateMenuButtonState();
		}

		public event EventHandler ActiveTabChanged;
		private async void MainDockPanelOnActiveDocumentChanged(object sender, EventArgs eventArgs)
		{
			// We can't actually drag fount from a module yet, so disable
			_flowElements.DragFountEnabled = 
				_mainDockPanel.ActiveDocument is FlowCanvasDockable doc && doc.WorkflowEditor != null;

            // Raised before the panels are rebound, so listeners may still see the previous
            // bindings.
            ActiveTabChanged?.Invoke(this, EventArgs.Empty);

			// A canvas tab in front is handled completely by ActiveDocumentAsWorkflow; any other
			// document falls through and clears every panel binding.
			if (await ActiveDocumentAsWorkflow())
			{
				return;
			}

			_flowCanvasNavigator.Clear();
			_flowErrorListDockable.Problems = null;
			_flowErrorListDockable.SetEditorWorkflowEditor(null);
			_flowFindListDockable.SearchResult = null;
			_flowFindListDockable.Editor = null;

			_flowElements.Show();
			_flowFindListDockable.Show();
			_flowErrorListDockable.Show();
		}

		/// <summary>
		/// Rebinds the side panels to the front canvas tab and returns false when the front
		/// document is not a canvas tab.
		/// </summary>
		private async Task<bool> ActiveDocumentAsWorkflow()
		{
			if (!(_mainDockPanel.ActiveDocument is FlowCanvasDockable tab))
			{
				return false;
			}

			var workflowEditor = tab.WorkflowEditor;
			var moduleEditor = tab.ModuleEditor;
			await tab.UpdateMenuButtonState();

			// A tab holds either a module editor or a workflow editor, so at most one of the next
			// two bindings applies.
			if (moduleEditor != null)
			{
				// Module editor can only haveerrors in the edited file
				_flowErrorListDockable.SetEditorModuleEditor(moduleEditor);
			}

			if (workflowEditor != null)
			{
				_flowErrorListDockable.SetEditorWorkflowEditor(workflowEditor);
			}

			// Module tabs set this to null, which leaves the find list without an editor.
			_flowFindListDockable.Editor = workflowEditor;

			if (_runtimeEvaluation)
			{
				if (workflowEditor != null)
				{
					var problems = await workflowEditor.FindProblems();
					_flowErrorListDockable.Problems = problems;
				}
				else if (moduleEditor != null)
				{
					moduleEditor.UpdateErrorList();
				}
			}
			else
			{
				// With runtime evaluation off, the error list is emptied rather than left showing
				// problems from another tab.
				_flowErrorListDockable.Problems = Enumerable.Empty<WorkflowProblem>();
			}
			
			if (workflowEditor != null)
			{
				//when the editor changes canvas, reset flow canvas easy nav
				workflowEditor.ActiveCanvasChanged += (o, args) => { _flowCanvasNavigator.SetCanvas(workflowEditor.GetFrontMostObjectCanvas()); };
				_flowCanvasNavigator.SetCanvas(workflowEditor.GetFrontMostObjectCanvas());
			}
			else
			{
				_flowCanvasNavigator.SetCanvas(null);
			}

			_flowElements.Show();
			UpdateElementsPanelComponents();
			_flowFindListDockable.Show();
			_flowErrorListDockable.Show();
			// Re-enables the editor and elements panel and reapplies read-only state from the
			// tab's edit flag.
			EnableMain();
			return true;
		}

		private void UpdateElementsPanelComponents()
		{
			if (_mainDockPanel.ActiveDocument is FlowCanvasDockable tab)
			{
				// Components come from the tab's own presenter, so the elements panel lists only
				// components available to that app.
				_flowElements.LoadComponents(tab.AppReference, tab.EditorPresenter.GetAvailableComponents());
			}
			else
			{
				_flowElements.ClearComponents();
			}
		}

		/// <summary>
		/// Menu documents hide every side panel, including the package metadata view.
		/// </summary>
		private async Task<bool> ActiveDocumentAsMenu()
		{
			if (!(_mainDockPanel.ActiveDocument is FlowMenuConfigurationDockable tab))
			{
				return false;
			}

			await tab.UpdateContent();

			_flowCanvasNavigator.Hide();
			_flowElements.Hide();
			_flowErrorListDockable.Hide();
			_flowFindListDockable.Hide();

			FlowApplicationPackageMetadataView.Hide();

			return true;
		}

		/// <summary>
		/// Package documents hide the editing panels and show only the metadata view.
		/// </summary>
		private async Task<bool> ActiveDocumentAsApplicationPackage()
		{
			if (!(_mainDockPanel.ActiveDocument is FlowApplicationPackageConfigurationDockable doc))
			{
				return false;
			}

			await doc.ReloadContent();

			_flowCanvasNavigator.Hide();
			_flowElements.Hide();
			_flowErrorListDockable.Hide();
			_flowFindListDockable.Hide();
			FlowApplicationPackageMetadataView.Show();
			return true;
		}

		public WorkflowModelControl FrontmostWorkflowEditor => (_mainDockPanel.ActiveDocument as FlowCanvasDockable)?.WorkflowEditor;

		public ModuleEditorControl FrontmostModuleEditor => (_mainDockPanel.ActiveDocument as FlowCanvasDockable)?.ModuleEditor;

		/// <summary>
		/// Module tabs contribute null entries, so callers must filter or null-check them.
		/// </summary>
		public IEnumerable<WorkflowModelControl> OpenWorkflowEditors => _mainDockPanel.Contents.OfType<FlowCanvasDockable>().Select(t => t.WorkflowEditor);

		public bool IsServerContentRefreshing => false;

		private IEnumerable<FlowCanvasDockable> OpenDocumentDockables => _mainDockPanel.Documents.OfType<FlowCanvasDockable>();

		public int NumberOfUnsavedDocuments()
		{
			// Counts only workflow editors that are dirty. Module tabs have no workflow editor, so
			// they are not counted.
			return OpenDocumentDockables.Count(d => d.WorkflowEditor?.IsDirty == true);
		}

		/// <summary>
		/// Any dialog result other than Cancel counts as agreement to discard.
		/// </summary>
		public bool UserChoosesToDiscardChanges(string appName)
		{
			using (var saveWarning = new SaveWarningDialog())
			{
				saveWarning.Text = appName;
				var resultMessage = saveWarning.ShowDialog(_mainForm);

				return !(resultMessage == DialogResult.Cancel);
			}
		}

		private void TabOnClosing(object sender, CancelEventArgs e)
		{
			// Only a dirty canvas tab can veto its own closing, and only when the user cancels the
			// warning dialog.
			e.Cancel = sender is FlowCanvasDockable { IsDirty: true } te &&
			           !UserChoosesToDiscardChanges(te.Text);
			
			// Autosave data is cleared only when closing goes ahead, so a cancelled close keeps
			// the recovery copy.
			if (sender is FlowCanvasDockable flowws && !e.Cancel)
			{
				Autosaver.Clear(flowws.AppReference);
			}
		}

		private async void TryOpenServerVersion(object sender, OpenObjectEventArgs e)
		{
			// The front workflow is saved before the presenter is asked to open the requested
			// version.
			if (FrontmostWorkflowEditor != null)
			{
				await SaveServerObject(FrontmostWorkflowEditor);
			}

			await _progressService.ExecuteWithProgress(_presenter.TryOpenVersionAsync(e.VersionIdentifier));
		}

		private void EditorHintErrorItem(object sender, ElbeRix.Flow.Designer.Controls.WorkflowModel.WorkflowModelControl.HintItemEventArgs e)
		{
			// Hints are forwarded only from the editor currently bound to the error list.
			if (sender == _flowErrorListDockable.WorkflowEditor) _flowErrorListDockable.HintItem(e.HintItem);
		}

		private void EditorShowErrors(object sender, WorkflowProblem[] errors)
		{
			if (sender == _flowErrorListDockable.WorkflowEditor)
			{
				// The error list is brought into view only when there is at least one error; an
				// empty array just clears it.
				_flowErrorListDockable.Problems = errors;
				if (errors.Any())
				{
					_flowErrorListDockable.Show(_mainDockPanel);
				}
			}
		}

		private async Task ReloadSidePanels()
		{
		}

		private void DisableMain()
		{
			// Runs on the UI thread through Invoke because the controls it touches belong to the
			// main form.
			_mainForm.Invoke((MethodInvoker)(() =>
			{
				if (FrontmostWorkflowEditor != null)
				{
					FrontmostWorkflowEditor.Enabled = false;
				}

				_flowElements.Enabled = false;
			}));
		}

		private void EnableMain()
		{
			// Because the delegate is async, Invoke returns once the delegate reaches its first
			// await; the elements panel is re-enabled after UpdateEditorEnabled completes.
			_mainForm.Invoke((MethodInvoker)(async () =>
			{
				if (FrontmostWorkflowEditor != null)
				{
					FrontmostWorkflowEditor.Enabled = true;
				}

				// A tab whose reference is not in edit mode becomes read-only; with no canvas tab
				// in front the value is false, and UpdateEditorEnabled returns early anyway
				// because there is no editor.
				await UpdateEditorEnabled(!(CurrentTab?.AppReference.Edit ?? true));

				_flowElements.Enabled = true;
			}));
		}

		/// <summary>
		/// Creates a tab for an editor and wires it to this area; the initial title is the workflow
		/// file name or the module name.
		/// </summary>
		private FlowCanvasDockable CreateFlowCanvasDockableTab(
			FlowAppReference appReference,
			Either<WorkflowModelControl, ModuleEditorControl> editor,
			string versionNumber,
			IAppEditorPresenter editorPresenter)
		{
			var tab = new FlowCanvasDockable(
				_applicationPackageService,
				_presenter,
				editorPresenter,
				editor,
				false,
				appReference,
				_webClientUrl,
				_windowsClientUrl,
				Autosaver)
			{
				TabText = editor.Match(w => w.FileName, m => m.ModuleName)
			};

			if (!appReference.Edit)
			{
				// Read-only tabs are marked with a lock and version, e.g. "🔒 Orders v3";
				// UpdateEditorContent later replaces this with its own format.
				tab.TabText = "🔒 " + tab.TabText + " v" + versionNumber;
			}

			// Stopping a run ends the current debug session, which needs the debugging service
			// created in ProvideSession.
			tab.StopRunningWorkflow += (sender, args) => { _debuggingService.EndCurrentSession(false); };
			tab.UpdatePanels += async (o, args) => { await ReloadSidePanels(); };
			tab.NewVersionStarted += OnNewVersionStarted;
			// A reload requested by the tab marks the reloaded editor dirty.
			tab.ReloadServerObject += async (o, serverObjectIdentifier) => { await UpdateEditor(serverObjectIdentifier, true); };
			tab.ToggleToVersion += async (sender, identifier) => { await OnToggleToVersion(identifier); };
			
			// Wires the dirty-check and autosave cleanup that run when the tab closes.
			tab.Closing += TabOnClosing;
			tab.ComponentsRefreshed += Tab_ComponentsRefreshed;
			tab.ComponentOpened += Tab_ComponentOpened;

			return tab;
		}

		private void Tab_ComponentOpened(object sender, FlowAppReference e)
		{
			_mainForm.Open(e);
		}

		private void Tab_ComponentsRefreshed(object sender, EventArgs e)
		{
			UpdateElementsPanelComponents();
		}

		/// <summary>
		/// Switches an open editor to another version of the same object: it retitles the tab,
		/// points the editor's tag at the new version, then reloads.
		/// </summary>
		private async Task OnToggleToVersion(DesignerVersionIdentifier version)
		{
			var openEditor = OpenWorkflowEditors.FirstOrDefault(e => e?.MyTagOrNull != null && e.MyTagOrNull.Identifier == version.ServerObjectIdentifier);
			if (openEditor == null)
			{
				return;
			}

			// Can't switch to the same version
			if (openEditor.MyTagOrNull.VersionIdentifier == version.VersionIdentifier)
			{
				return;
			}

			var tab = _mainDockPanel.Contents.OfType<FlowCanvasDockable>().FirstOrDefault(t => t.WorkflowEditor?.Tag is WorkflowEditorTag a && a.Identifier == version.ServerObjectIdentifier);

			tab.TabText = await _presenter.ObjectDisplayNameOrNullAsync(version.ServerObjectIdentifier, version.VersionIdentifier);
			// Must come before UpdateEditor, which loads content for whatever version the tag
			// holds.
			openEditor.MyTagOrNull.VersionIdentifier = version.VersionIdentifier;

			await UpdateEditor(version.ServerObjectIdentifier);
		}

		private async Task UpdateEditor(Guid serverObjectIdentifier, bool isDirty = false)
		{
			// Only the first open editor showing this object is updated.
			var editor = OpenWorkflowEditors.FirstOrDefault(x =>
			{
				return x?.Tag is WorkflowEditorTag a && a.Identifier == serverObjectIdentifier;
			});
			if (editor == null)
			{
				return;
			}

			var tag = (WorkflowEditorTag)editor.Tag;

			var updateHelper = new UpdateHelper(_progressService, _presenter);
			// Content is fetched for the version recorded in the tag, so changing the tag first,
			// as OnToggleToVersion does, selects what gets loaded.
			var content = await _progressService.ExecuteWithProgress(_presenter.GetVersionDataAsync(tag.VersionIdentifier));
			await updateHelper.UpdateContentInEditor(editor, tag, content, isDirty);
		}

		private async Task UpdateEditorEnabled(bool isReadOnly)
		{
			var editor = FrontmostWorkflowEditor;
			// Only workflow editors carrying a WorkflowEditorTag are touched; module tabs and an
			// empty area are ignored.
			if (!(editor?.Tag is WorkflowEditorTag)) return;

			editor.IsEditable = !isReadOnly;
		}

		internal async Task<bool> SaveServerObject(WorkflowModelControl editor)
		{
			return false;
		}

		/// <summary>
		/// Blocking save used where the caller cannot await: read-only versions report true without
		/// saving, otherwise the canvas is serialized and saved together with its dependencies.
		/// </summary>
		internal bool SaveServerObjectOnCallingThread(WorkflowModelControl editor)
		{
			var tag = (WorkflowEditorTag)editor.Tag;
			if (_presenter.IsReadOnlyFast(tag.Identifier, tag.VersionIdentifier))
			{
				return true;
			}

			var data = ModelSerializer.SerializeCanvas(editor);
			// Direct dependent versions come from the canvas items; the presenter then expands
			// them into the full dependency and prerequisite sets.
			var firstLevelVersions = canvasItemDependencyCalculator.GetDirectDependentVersions(editor.ObjectCanvas.Items);
			var prerequisites = ModelSerializer.GatherFirstLevelPrerequisites(editor);

			Task<DependencyCollection> dependentVersionsCollectionTask = _presenter.GetVersionDependenciesAndPrerequisitesAsync(firstLevelVersions);

			// The save is chained after the dependency lookup; server prerequisites are unioned
			// with the locally gathered ones, or the local ones are used alone when the server
			// returns none.
			var saveTask = dependentVersionsCollectionTask.ContinueWith(t => _presenter.SaveVersionContentAsync(tag.Identifier, tag.VersionIdentifier, data, t.Result.Dependencies, firstLevelVersions.ToList(), t.Result.Prerequisites != null ? t.Result.Prerequisites.Union(prerequisites) : prerequisites)).Unwrap();
			// This blocks the calling thread until the dependency lookup ends and then until the
			// chained save ends, so the method returns false when the save has failed.
			dependentVersionsCollectionTask.Wait();
			_ = dependentVersionsCollectionTask.Result;
			try
			{
				// A save that returns an empty Guid counts as failed, as does a save task faulting
				// with an AggregateException.
				return saveTask.Result != Guid.Empty;
			}
			catch (AggregateException)
			{
				return false;
			}
		}

		/// <summary>
		/// Creates a new server object from the dialog's choices, then opens its first version;
		/// each failure path removes the dialog's realignable-form registration, shows an error and
		/// returns false.
		/// </summary>
		public async Task<bool> NewServerObject(
			Guid folder,
			Guid applicationPackageId)
		{
			var messageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();

			using (var newWorkflowDialog = new NewWorkflowForm())
			{
				// If we do not do this, the new dialog will end up behind the workflow area
				messageHandler.Publish(new Message<IRealignableForm>(newWorkflowDialog, MessageChangeType.Create));

				if (newWorkflowDialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}

				var title = newWorkflowDialog.GetTitleText();
				var type = newWorkflowDialog.SelectedServerObjectType;
				// An empty title is rejected before anything is created on the server.
				if (string.IsNullOrEmpty(title))
				{
					messageHandler.Publish(new Message<IRealignableForm>(newWorkflowDialog, MessageChangeType.Delete));
					MessageBox.Show(@"Missing workflow title", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				var properties = new WorkflowProperties { IconStringName = newWorkflowDialog.SelectedIconString, Type = type };
				// The initial content is built locally from the chosen input, output and
				// properties and sent with the create request.
				var content = ModelSerializer.InitialWorkflowContent(newWorkflowDialog.SelectedWorkflowOutputType, newWorkflowDialog.SelectedWorkflowInput, properties);

				var outputType = newWorkflowDialog.SelectedWorkflowOutputType;

				var serverObjectIdentifier = await _progressService.ExecuteWithProgress(_presenter.CreateServerObjectFromTemplateAsync(title, newWorkflowDialog.SelectedServerObjectType, newWorkflowDialog.SelectedWorkflowInput, outputType, folder, newWorkflowDialog.BackgroundColorIndex, newWorkflowDialog.SelectedIconString, UserSettings.Instance.PrimaryLanguageCode, false, content, applicationPackageId));

				// An empty Guid from the presenter means the create failed.
				if (serverObjectIdentifier == Guid.Empty)
				{
					messageHandler.Publish(new Message<IRealignableForm>(newWorkflowDialog, MessageChangeType.Delete));
					MessageBox.Show(@"Could not create workflow", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				await ReloadSidePanels();

				// The new object's latest version is looked up so that it can be opened right
				// away.
				var firstVersion = _presenter.GetLatestFlowServerObjectVersion(serverObjectIdentifier);
				if (firstVersion == null)
				{
					messageHandler.Publish(new Message<IRealignableForm>(newWorkflowDialog, MessageChangeType.Delete));
					MessageBox.Show(@"Could find created version", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				await _progressService.ExecuteWithProgress(_presenter.TryOpenVersionAsync(firstVersion.VersionIdentifier));
				return true;
			}
		}

		internal async Task UpdateContentAndSubscriptionStatus()
		{
		}

		/// <summary>
		/// Builds the session's presenter with a local temporary save folder under the user's
		/// application data, subscribes to its events, offers to upload leftover local saves, and
		/// only then creates the debugging service.
		/// </summary>
		public async void ProvideSession(AdminSession adminSession)
		{
			//create a working presenter with the session and local save folder
			var workFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ElbeRix\6.0.0\TmpSave\");

			_presenter = new WorkflowDocumentPresenter(adminSession, workFolder, NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedDistributedVersion>>());
			_presenter.OpenObjectVersion += TryOpenServerObject;
			_presenter.ObjectVersionSaved += PresenterOnObjectVersionSaved;
			_presenter.ObjectVersionStartedUpload += PresenterOnObjectVersionStartedUpload;
			_presenter.OpenMenuConfiguration += OnOpenMenuConfiguration;
			// Until this await completes, including any recovery prompt, the debugging service is
			// still null.
			await TryRestoreAnyUnsavedFiles(workFolder);

			//this now provides the debugging service
			_debuggingService = DebuggingService.Initialize(_presenter.AdminSession, _mainDockPanel);
		}

		/// <summary>
		/// Closes every canvas tab; on a hard end the closing handler is removed first, so no
		/// discard prompt appears and no tab can veto its close.
		/// </summary>
		public void SessionEnded(bool hard)
		{
			while (_mainDockPanel.Documents.OfType<FlowCanvasDockable>().Any())
			{
				if (hard)
				{
					_mainDockPanel.Documents.OfType<FlowCanvasDockable>().First().Closing -= TabOnClosing;
				}
				_mainDockPanel.Documents.OfType<FlowCanvasDockable>().First().Close();
			}

			//remove events

			if (_presenter != null)
			{
				// The presenter's events are unsubscribed so that a later session's presenter is
				// the only one driving this area.
				_presenter.OpenObjectVersion -= TryOpenServerObject;
				_presenter.ObjectVersionSaved -= PresenterOnObjectVersionSaved;
				_presenter.ObjectVersionStartedUpload -= PresenterOnObjectVersionStartedUpload;
			}
		}

		public bool TryUnloadSessionDependencies()
		{
			return true;
		}

		/// <summary>
		/// Offers to upload versions saved locally but not yet sent to the server; a missing folder
		/// means there is nothing to recover.
		/// </summary>
		private async Task TryRestoreAnyUnsavedFiles(string localSaveFolder)
		{
			if (!Directory.Exists(localSaveFolder))
			{
				return;
			}

			String[] unsavedFiles = Directory.GetFiles(localSaveFolder);
			if (unsavedFiles.Any())
			{
				// The presenter's objects are reloaded before CanBeSaved checks the files against
				// them.
				await _progressService.ExecuteWithProgress(_presenter.ReloadObjectsAsync());
			}

			// Each entry's Key is a file path; with zero entries no prompt is shown and nothing is
			// saved.
			var tupleArray = _presenter.CanBeSaved(unsavedFiles).ToList();

			DialogResult continueSave = DialogResult.Cancel;

			//if we found at least one file
			if (tupleArray.Count == 1)
			{
				continueSave = MessageBox.Show(@"One workflow is saved local but not uploaded to server, do you want to upload it now?", @"Recovery", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			}
			else if (tupleArray.Count > 1)
			{
				continueSave = MessageBox.Show(@"" + tupleArray.Count + " workflows are saved local but not uploaded to server, do you want to load them now?", @"Recovery", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			}

			// if we want to store old files
			if (continueSave == DialogResult.Yes)
			{
				foreach (var kvp in tupleArray)
				{
					// Each file is opened exclusively and deserialized; a failed upload reports
					// that file and the loop continues with the next.
					using (var fs = File.Open(kvp.Key, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
					{
						var versionDataItem = new JsonDotNetSerializer().Deserialize<SharedFlowServerVersionData>(fs);
						fs.Close();
						//if error while saving
						if (await _progressService.ExecuteWithProgress(_presenter.SaveVersionContentAsync(versionDataItem)) == Guid.Empty)
						{
							MessageBox.Show(kvp.Key + @" could not be saved.", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		private void PresenterOnObjectVersionSaved(object sender, OpenObjectEventArgs openObjectEventArgs)
		{
			// Invoke on a disposed form would throw, so late presenter events after shutdown are
			// only logged.
			if (_mainForm.IsDisposed || _mainForm.Disposing)
			{
				Logger.Log("[WorkflowArea] Failed to mark object as saved, MainForm was disposed!");
				return;
			}

			_mainForm.Invoke((MethodInvoker)(() =>
			{
				// The tab is found by the version id in its editor tag, and commit is enabled only
				// on that tab.
				var disk = _mainDockPanel.Documents
					.OfType<FlowCanvasDockable>()
					.FirstOrDefault(tab => tab.WorkflowEditor?.Tag is WorkflowEditorTag tag &&
					                       tag.VersionIdentifier == openObjectEventArgs.VersionIdentifier);
				disk?.EnableCommitButton();
			}));
		}

		private void PresenterOnObjectVersionStartedUpload(object sender, OpenObjectEventArgs openObjectEventArgs)
		{
			// Same disposed-form guard as for saved versions.
			if (_mainForm.IsDisposed || _mainForm.Disposing)
			{
				Logger.Log("[WorkflowArea] Failed to upload saved object, MainForm was disposed!");
				return;
			}

			_mainForm.Invoke((MethodInvoker)(() =>
			{
				_mainDockPanel.Documents
					.OfType<FlowCanvasDockable>()
					.FirstOrDefault(tab => tab.WorkflowEditor?.Tag is WorkflowEditorTag tag &&
					                       tag.VersionIdentifier == openObjectEventArgs.VersionIdentifier);
			}));
		}

		/// <summary>
		/// Returns false and an empty path when the user cancels the dialog.
		/// </summary>
		private bool PromptImport(out string path)
		{
			using (var ofd = new OpenFileDialog())
			{
				ofd.Filter = @"Flow file (*.flow)|*.flow";
				ofd.Title = @"Import";

				if (ofd.ShowDialog() == DialogResult.OK)
				{
					path = ofd.FileName;
					return true;
				}

				path = "";
				return false;
			}
		}

		/// <summary>
		/// Replaces the current editor's content with an imported file after confirmation; Flow5
		/// files go through their own importer, and anything else is read as XML export
		/// information.
		/// </summary>
		public async Task ImportIntoApplication()
		{
			if (MessageBox.Show(@"Importing from a file will replace the contents of the application with the imported. Proceed?", @"Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				return;
			}

			if (PromptImport(out var filename))
			{
				var content = File.ReadAllText(filename);

				ExportInformation export;
				if (Flow5WorkflowImporter.IsFlow5Workflow(content))
				{
					var name = Path.GetFileNameWithoutExtension(filename);
					// Flow5 imports are given the file name without extension as the workflow name
					// and "en" as the language.
					export = Flow5WorkflowImporter.ImportFlow5Workflow(@"en", content, name);
				}
				else
				{

					using (var textReader = new StringReader(content))
					{
						export = XmlSerializerFactory<ExportInformation>.Deserialize(textReader);
					}
				}

				var helper = new UpdateHelper(_progressService, _presenter);
				var editor = CurrentEditor;
				var tag = CurrentTag;
				if (editor == null)
				{
					return;
				}

				// The imported workflow data is upgraded before loading, and the editor is then
				// marked dirty so the import must be saved explicitly.
				var upgraded = helper.UpgradeFromFlow6(export.WorkflowData);
				await helper.UpdateContentInEditor(editor, tag, upgraded, false);

				editor.IsDirty = true;
			}
		}

		/// <summary>
		/// After the modal import form closes, the front tab's components are refreshed, because
		/// the import may have changed the package's component list.
		/// </summary>
		public async void ImportToServer(
			IStudioApiClient client,
			IConnectorApiClient connectorClient)
		{
			using (var form = new ImportForm())
			{
				form.Bind(client, connectorClient);
				form.ShowDialog();
				
				if (CurrentTab != null)
				{
					// Component list may have been modified
					await _progressService.ExecuteWithProgress(CurrentTab.RefreshComponents());
					// The elements panel is reloaded from the editor's component source, wrapped
					// in an already completed task.
					_flowElements.LoadComponents(CurrentTab.AppReference, Task.FromResult((IReadOnlyCollection<Asset>)CurrentEditor.ComponentSource.GetComponents()));
				}
			}
		}

		public void Setup()
		{
			_flowElements.Setup();
		}

		public void CloseDebugger()
		{
			// Does nothing before a session has created the debugging service.
			_debuggingService?.EndCurrentSession(true);
		}

		public async Task ExportToFile()
		{
			// Export works only on a workflow canvas; module tabs and an empty area return at
			// once.
			if (FrontmostWorkflowEditor == null)
			{
				return;
			}

			var editor = FrontmostWorkflowEditor;
			using (var exportImportService = new ExportImportHelper(_progressService, _presenter))
				await exportImportService.ExportSingleObject(editor);
		}

		public void EditOutputVariables()
		{
			// Acts on the topmost editor inside the front workflow, which may be a nested canvas.
			FrontmostWorkflowEditor?.GetFrontTopMostEditor().EditOutputVariableCollection();
		}

		public void EditConnectors()
		{
			FrontmostWorkflowEditor?.GetFrontTopMostEditor().DoConnectorMapping();
		}

		public void OnServerContentLoadedEnqueue(Action action)
		{
		}

		public async Task RefreshServerContentAsync()
		{
		}

		internal void SetRuntimeEvaluation(bool runtimeEvaluation)
		{
			// The new value is stored for editors opened later and pushed to every open workflow
			// editor; module tabs are skipped.
			_runtimeEvaluation = runtimeEvaluation;
			foreach (var model in OpenWorkflowEditors.Where(m => m != null))
			{
				model.RuntimeEvaluation = _runtimeEvaluation;
			}
		}
	}
}
