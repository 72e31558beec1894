/*
 * Hosts the editing canvas for one workflow and the menus, toolbars and services around it. The
 * protected constructor builds the designer controls, sets up the canvas look and swimlane mode
 * from the machine flag, and creates the package service, which this control later disposes. The
 * internal constructor chains to it and then adds the editor tag and component flag. Most state,
 * such as dirty, idle and editable, is read from ObjectCanvas rather than kept here. Other members
 * build the module environment that scripts see, refresh or close nested subworkflow editors when
 * the server version changes, open the swimlane settings dialog, and decide which drag-and-drop
 * data the control accepts.
 */
namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    using System;
    using System.Collections.Immutable;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using global::Engine.Scripting2;
    using global::Engine.Scripting2.Typing;
    using Elberix.Flow.Studio.Common;
    using Elberix.Flow.Studio.Common.Forms;
    using ElbeRix.Coding.FeatureFlags;
    using ElbeRix.Flow.Connector.Designer;
    using ElbeRix.Flow.Designer.Analysis;
    using ElbeRix.Flow.Designer.CanvasItems;
    using ElbeRix.Flow.Designer.Canvas;
    using ElbeRix.Flow.Designer.Canvas.Extensions;
    using ElbeRix.Flow.Designer.Canvas.Items;
    using ElbeRix.Flow.Designer.Canvas.Swimlanes;
    using ElbeRix.Flow.Designer.Cloud;
    using ElbeRix.Flow.Designer.Data;
    using ElbeRix.Flow.Designer.Debugging;
    using ElbeRix.Flow.Designer.Forms;
    using ElbeRix.Flow.Designer.Interfaces;
    using ElbeRix.Flow.Designer.MessagePassing;
    using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
    using ElbeRix.Flow.Designer.Services;
    using ElbeRix.Flow.Designer.Services.Breakpoints;
    using ElbeRix.Flow.Designer.Swimlanes;
    using ElbeRix.Flow.Designer.Translations;
    using ElbeRix.Framework;
    using ElbeRix.Framework.Localization;
    using WeifenLuo.WinFormsUI.Docking;
    using BreakpointService = ElbeRix.Flow.Designer.Services.Breakpoints.BreakpointService;

    public partial class WorkflowModelControl : UserControl
    {
        #region Events

        public event EventHandler CreateNewWorkflow;

        public event EventHandler BecameDirty;

        public event EventHandler Changed;

        public event EventHandler<bool> EditStatusChanged;

        public event EventHandler<Asset> ComponentOpened;

        public event EventHandler<Asset> ComponentViewed;

        #endregion

        #region Fields
        /// <summary>
        /// Built in OnLoad rather than in the constructor, so it is null until the control has been
        /// loaded.
        /// </summary>
        private ArrowItemAdornment _adornmentNoBacking;
        private ArrowItem _currentArrow;

        private string originalSourceCode;
        // currentEndStep is built in WorkflowModelControl.StepEditingAndContextMenus.cs, beside the End key handler that uses it.
        // private int currentEndStep;
        private bool isReadOnlyPanelVisible;
        /// <summary>
        /// Set only by the internal constructor, which also copies it into Tag; the
        /// WorkflowEditorTag property throws while it is null.
        /// </summary>
        private readonly WorkflowEditorTag workflowEditorTag;
        /// <summary>
        /// Readonly and separate from the public IsComponent property; together with
        /// IsSubworkflowEditor it decides whether swimlanes are enabled.
        /// </summary>
        private readonly bool _isComponent;

        #endregion

        #region SourceCodeEditor MenuItems

        private MenuItem sourceCodeEditorUndoMenuItem;
        private MenuItem sourceCodeEditorRedoMenuItem;
        private MenuItem sourceCodeEditorCutMenuItem;
        private MenuItem sourceCodeEditorCopyMenuItem;
        private MenuItem sourceCodeEditorPasteMenuItem;
        private MenuItem sourceCodeEditorSelectAllMenuItem;
        private MenuItem sourceCodeEditorGoToLineMenuItem;
        private MenuItem sourceCodeEditorSearchMenuItem;
        private MenuItem sourceCodeEditorReplaceMenuItem;

        /// <summary>
        /// The currently open nested subworkflow editor, if any; ServerObjectVersionChanged either
        /// reopens it on its matching item or closes it.
        /// </summary>
        private SubWorkflowModelControl _subworkflowControl;
        private int menuPanelHeight;
        private int readOnlyPanelHeight;
        private readonly IMessageHandler<IRealignableForm> realignableFormMessageHandler;
        #endregion

        #region Designer fields

        private System.ComponentModel.IContainer components;
        private ToolStripButton sourceCodeToolStripBtnGotoLine;
        private ToolStripButton sourceCodeToolStripBtnRevertChanges;
        private ToolStripButton sourceCodeToolStripBtnApplyChanges;
        private ToolStripButton sourceCodeToolStripBtnReplace;
        private ToolStripButton sourceCodeToolStripBtnSearch;
        private ToolStripButton sourceCodeToolStripBtnSelectAll;
        private ToolStripButton sourceCodeToolStripBtnCopy;
        private ToolStripButton sourceCodeToolStripBtnCut;
        private ToolStripButton sourceCodeToolStripBtnPaste;
        private ToolStripSeparator sourceCodeToolStripSeparator1;
        private ToolStripSeparator sourceCodeToolStripSeparator2;
        private ToolStripSeparator sourceCodeToolStripSeparator3;
        private ToolStripSeparator sourceCodeToolStripSeparator4;
        private ToolStripButton sourceCodeToolStripBtnRedo;
        private ToolStripButton sourceCodeToolStripBtnUndo;
        private ToolStripButton sourceCodeToolStripBtnEnableEditing;
        private ToolStrip sourceCodeToolStrip;
        private System.Windows.Forms.Label sourceCodeMessageLabel;
        private ElbeRix.Controls.ColoredPanel sourceCodeMessagePanel;
        private System.Windows.Forms.Panel sourceCodeToolbarPanel;
        private System.Windows.Forms.Panel sourceCodePanel;
        private ToolStripMenuItem createMachineTaskMenuItem;
        private ToolStripMenuItem createUserTaskToolStripMenuItem;
        private ToolStripMenuItem createDecisionTaskToolStripMenuItem;
        private ToolStripMenuItem ZoomInMenuItem;
        private ToolStripMenuItem ZoomOutMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem alignAutomaticallyMenuItem;
        private ToolStripMenuItem alignEverythingMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem workflowsToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ContextMenuStrip itemContextMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem showDebugInformationToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ContextMenuStrip arrowItemContextMenu;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem machineTaskToolStripMenuItem;
        private ToolStripMenuItem userTaskToolStripMenuItem;
        private ToolStripMenuItem decisionTaskToolStripMenuItem;
        private ToolStripMenuItem stateMenuItem;
        private ToolStripMenuItem yellowMenuItem;
        private ToolStripMenuItem redMenuItem;
        private ToolStripMenuItem greenMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem noneMenuItem;
        private ToolStripMenuItem highlightTransactionsMenuItem;
        private ToolStripMenuItem checkForErrorsToolStripMenuItem;
        private ToolStripMenuItem showSourceCodeToolStripMenuItem;
        private ToolStripMenuItem selectEverythingEastOfItemToolStripMenuItem;
        private ToolStripMenuItem selectEverythingWestOfItemToolStripMenuItem;
        private ToolStripMenuItem blueMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem createAnnotationItemToolStripMenuItem;
        private ToolStripMenuItem assertionTaskToolStripMenuItem;
        private ToolStripMenuItem createAssertionTaskToolStripMenuItem;
        private ToolStripMenuItem createTerminateItemToolStripMenuItem;
        private ToolStripMenuItem editConfigurationToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ContextMenuStrip connectableItemContextMenu;
        private ToolStripMenuItem addSequenceArrowToolStripMenuItem;
        private ToolStripMenuItem addBezierSequenceArrowToolStripMenuItem;
        private ToolStripMenuItem addDataArrowToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem deleteItemToolStripMenuItem;
        private ToolStripMenuItem addPointToolStripMenuItem;
        private ToolStripMenuItem removePointToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem removeArrowToolStripMenuItem;
        private ContextMenuStrip annotationItemContextMenu;
        private ToolStripMenuItem deleteAnnotationToolStripMenuItem;
        private ContextMenuStrip canvasContextMenu;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem beginsTransactionToolStripMenuItem;
        private ToolStripMenuItem endsTransactionToolStripMenuItem;
        private ToolStripSeparator toolStripTransactionSeparator;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem showVariablesToolStripMenuItem;
        private ToolStripMenuItem startTransactionHereToolStripMenuItem;
        private ToolStripMenuItem endTransactionHereToolStripMenuItem;
        private ToolStripMenuItem includedWorkflowToolStripMenuItem;
        private ToolStripMenuItem logPointToolStripMenuItem;
        private ToolStripMenuItem terminateStripMenuItem;
        private ToolStripMenuItem createLogPointItemToolStripMenuItem;
        private ToolStripMenuItem assignmentToolStripMenuItem;
        private ToolStripMenuItem createAssignmentItemToolStripMenuItem;
        private ToolStripMenuItem createTableToolStripMenuItem;
        private ToolStripMenuItem tableItemToolStripMenuItem;
        private ToolStripMenuItem removeSwimlaneMenuItem;
        private ToolStripMenuItem removePhaseMenuItem;
        private ToolStripMenuItem addPhaseOnLeftMenuItem;
        private ToolStripMenuItem addPhaseOnRightMenuItem;
        private ToolStripMenuItem createSplitStepToolStripMenuItem;
        private ToolStripMenuItem createJoinStepToolStripMenuItem;
        private ToolStripMenuItem createIncludedWorkflowItemToolStripMenuItem;
        private ToolStripMenuItem splitStepToolStripMenuItem;
        private ToolStripMenuItem joinStepToolStripMenuItem;
        private ToolStripMenuItem createScriptStepToolStripMenuItem;
        private ToolStripMenuItem scriptStepToolStripMenuItem;
        private FlowHelpProvider flowHelpProvider1;
        /// <summary>
        /// The central canvas; IsDirty, IsIdle, edit state and the initial step are all read from
        /// it, so its state is the single source for them.
        /// </summary>
        public ObjectCanvas ObjectCanvas;
        private ToolStripMenuItem createCheckpointToolStripMenuItem;
        private ToolStripMenuItem createOfflineResourceToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem createWormholeToolStripMenuItem;
        private ToolStripMenuItem checkpointToolStripMenuItem;
        private ToolStripMenuItem toggleBreakpointToolStripMenuItem;
        private ToolStripMenuItem deleteAllBreakpointsToolStripMenuItem;
        private ToolStripMenuItem createEventStepToolStripMenuItem;
        private ToolStripMenuItem editComponentToolStripMenuItem;
        private ToolStripMenuItem createRESTCallItemToolStripMenuItem;
        private ToolStripMenuItem restCallToolStripMenuItem;
        private ToolStripMenuItem viewAssetToolStripMenuItem;

        #endregion

        #region Properties

        // IsEditable is built in WorkflowModelControl.MenusAndSourceCode.cs, where it drives the canvas and the subworkflow editor.
        // public bool IsEditable { get; set; }

        public bool InRepairMode { get; set; }

        public Guid SuperiorObjectIdentifier { get; set; }
        public TranslationContainer TranslationContainer { get => _translationContainer; }
        /// <summary>
        /// Returns only the modules whose names match module items placed on the canvas, plus a
        /// "Phrase" module. For example, if the container holds A, B and C and the canvas has
        /// module items named A and C, the result holds A, C and Phrase.
        /// </summary>
        public virtual IEnvironment<IModule<Symbol>> Modules
        {
            get
            {
                // The hash set removes duplicate names and makes each Contains check in the filter
                // below a constant-time lookup.
                var moduleItems = this.AllModuleItems().Select(m => m.Configuration.Name)
                    .ToImmutableHashSet();
                IEnvironment<IModule<Symbol>> env = ((IEnvironment<IModule<Symbol>>)this.ModuleContainer).Where((_, name) => moduleItems.Contains(name));
                // Phrase is added after filtering, so it is present even when the canvas has no
                // module items at all.
                env = env.Extend("Phrase", new PhrasebookModule(this._translationContainer));
                return env;
            }
        }

        internal WorkflowEditorTag WorkflowEditorTag
        {
            get
            {
                // Unlike MyTagOrNull, this fails loudly, so callers that need the tag never carry
                // on silently with null.
                if (this.workflowEditorTag == null)
                {
                    throw new ProgrammerSanityException("WorkflowEditorTag is null.");
                }

                return this.workflowEditorTag;
            }
        }

        public bool IsIdle
        {
            get { return this.ObjectCanvas.IsIdle; }
        }

        internal WorkflowEditorTag MyTagOrNull
        {
            // Null when Tag is unset or holds any other type; callers must handle that case.
            get { return this.Tag as WorkflowEditorTag; }
        }

        public IApplicationPackageService ApplicationPackageService { get; }

        public IPackageComponentSource ComponentSource { get; protected set; }

        public IModuleLoader ModuleLoader { get; protected set; }

        public IConnectorProvider ConnectorProvider { get; protected set; }

        public Language[] Languages { get; set; }

        public ProgressService ProgressService { get; }

        public ModuleContainer ModuleContainer { get; protected set; } = new ModuleContainer();

        public IBreakpointService BreakpointsService { get; }

        /// <summary>
        /// Follows the chain from the editor tag, to its server object, to that object's package
        /// id. A missing tag or a missing server object at any step gives Guid.Empty instead of
        /// throwing.
        /// </summary>
        public Guid ApplicationPackageId
        {
            get
            {
                var identifier = this.MyTagOrNull?.Identifier ?? Guid.Empty;
                var packagePresenter = this.ApplicationPackageService.ApplicationPackagePresenter;
                return packagePresenter.GetServerObjectOrNull(identifier)?.ApplicationPackageId ?? Guid.Empty;
            }
        }

        public async Task<ElbeRix.Flow.Engine.Model.Variables.WorkflowVariableCollection> GetVariableUniverseOrThrow()
        {
            // Runs a fresh analysis of the whole control on every call, so the result reflects the
            // canvas as it is at that moment.
            return WorkflowAnalysis.MakeAnalysis(this).DefaultUniverse;
        }

        public async Task UpdateConnectorProvider(Guid orgId, IConnectorApiClient connectorApiClient)
        {
            // The provider is replaced only after the fetch completes, so if GetConnectors throws,
            // the old ConnectorProvider stays in place.
            var connectors = await connectorApiClient.GetConnectors(orgId);

            this.ConnectorProvider = new FlowCloudConnectorProvider(new ConnectorUiApiClient(), connectors);
        }

        /// <summary>
        /// Plain replacement with no notification; nothing on the canvas is refreshed by this call.
        /// </summary>
        public void UpdateComponentSource(IPackageComponentSource componentSource)
        {
            this.ComponentSource = componentSource;
        }

        public void UpdateModuleLoader(IModuleLoader moduleLoader)
        {
            this.ModuleLoader = moduleLoader;
        }

        public void UpdateVariableSource(IOrganizationVariableSource variableSource)
        {
            this.VariableSource = variableSource;
        }

        /// <summary>
        /// Setting this touches neither _isComponent nor EnableSwimlanes.
        /// </summary>
        public bool IsComponent { get; set; }

        internal InitialStepItem InitialStepItem
        {
            // First throws InvalidOperationException when the canvas has no InitialStepItem. The
            // cast cannot yield null, because the predicate has already checked the type.
            get { return this.ObjectCanvas.Items.First(i => i is InitialStepItem) as InitialStepItem; }
        }

        public bool IsDirty
        {
            get { return this.ObjectCanvas.IsDirty; }
            set { this.ObjectCanvas.IsDirty = value; }
        }

        internal WorkflowHeader WorkflowHeader { get; set; }


        public string FileName { get; set; }


        internal DebugSession DebugSession { get; set; }

        #endregion Properties

        internal DockPanel MainDockPanel { get; private set; }

        #region ctors

        /// <summary>
        /// Runs the protected constructor first, including InitializeComponent, and only then
        /// assigns the tag and the component flag. That order is why swimlanes are set a second
        /// time just below.
        /// </summary>
        internal WorkflowModelControl(bool isMachineWorkflow, DockPanel mainDockPanel,
            IMessageHandler<IRealignableForm> realignableFormMessageHandler, WorkflowEditorTag editorTag, bool isComponent)
            : this(isMachineWorkflow, false, mainDockPanel, realignableFormMessageHandler)
        {
            this.workflowEditorTag = editorTag;
            this._isComponent = isComponent;
            // Swimlanes are disabled for subworkflow editors and for components. On this path
            // IsSubworkflowEditor is always false, because the chain passes false for subworkflow.
            this.ObjectCanvas.EnableSwimlanes = !this.IsSubworkflowEditor && !this._isComponent;
            // Mirrors the editor tag into Tag, so MyTagOrNull and ApplicationPackageId can find it
            // through the standard control property.
            this.Tag = this.workflowEditorTag;
        }

        private TranslationContainer _translationContainer = new TranslationContainer();
        /// <summary>
        /// Stores the dock panel, message handler and subworkflow flag before InitializeComponent.
        /// Every later step uses designer fields, so it must come after that call.
        /// </summary>
        protected WorkflowModelControl(bool isMachineWorkflow, bool subworkflow, DockPanel mainDockPanel,
            IMessageHandler<IRealignableForm> realignableFormMessageHandler)
        {
            this.MainDockPanel = mainDockPanel;
            this.realignableFormMessageHandler = realignableFormMessageHandler;
            this.IsSubworkflowEditor = subworkflow;

            #region Initialize Designer UserControl

            this.InitializeComponent();

            #endregion Initialize Designer UserControl

            // With script editing turned off, the "show source code" entry is removed from the
            // canvas context menu entirely, not just disabled.
            if (!FeatureSet.Local.HasFeature(FlowFeature.ScriptEditing))
            {
                this.canvasContextMenu.Items.Remove(this.showSourceCodeToolStripMenuItem);
            }

            this.ObjectCanvas.Owner = this;
            this.ProgressService = new ProgressService(this, 6);
            // Subscribes to the canvas revision log before any edits can happen, so no revision
            // event is missed.
            this.ObjectCanvas.RevisionManager.RevisionEventLogChanged += OnRevisionEventLogChanged;

            this.DragDrop += OnDragDrop;

            this.ObjectCanvas.Changed += this.ObjectCanvasOnChanged;

            // A machine workflow gets a patterned background image; other workflows get a fixed
            // hex back color.
            if (isMachineWorkflow)
            {
                this.ObjectCanvas.BackgroundImage = Swimlane.MachineSwimlanePattern;
            }
            else
            {
                this.ObjectCanvas.BackColor = "#f4f8ff".GetFromHex();
            }

            this.ObjectCanvas.DefaultSwimlaneMode = isMachineWorkflow ? SwimlaneMode.Machine : SwimlaneMode.Online;
            // This runs inside the chained constructor before the internal constructor assigns
            // _isComponent, so the flag is still false here; that constructor sets swimlanes again
            // once the flag is assigned.
            this.ObjectCanvas.EnableSwimlanes = !subworkflow && !this._isComponent;
            this.ObjectCanvas.SwimlanePhaseConfiguration = new SwimlanePhaseConfiguration();
            // Must follow InitializeComponent, because it assigns images to designer-created menu
            // items.
            this.SetupMenuIcons();

            // This control owns the service it creates here and disposes it in
            // WorkflowModelControlDisposed.
            this.ApplicationPackageService = new ApplicationPackageService(this.ProgressService, new ApplicationPackageConfigurationPresenter(), FeatureSet.Local.GetFeatureFlags());

            // A shared instance that this control does not dispose.
            this.BreakpointsService = BreakpointService.Instance;

            Disposed += this.WorkflowModelControlDisposed;
        }

        public void ToggleBreakpoint()
        {
            this.BreakpointsService.ToggleBreakpoint(this.ObjectCanvas);
        }

        /// <summary>
        /// When a nested subworkflow editor is open, it looks for the canvas item with the same
        /// subworkflow identifier. If the item still exists, the editor is reopened on it; if not,
        /// the whole chain of nested editors is closed and the method returns without going deeper.
        /// Otherwise the call passes down to the first child SubWorkflowModelControl, so nested
        /// editors are refreshed level by level.
        /// </summary>
        public void ServerObjectVersionChanged()
        {
            // Copies the field into a local so the null check, the lambda below and the later
            // calls all use one instance.
            var subWorkflowModelControl = this._subworkflowControl;
            if (subWorkflowModelControl != null)
            {
                var subworkflowItem = this.ObjectCanvas.Items.OfType<SubworkflowItem>()
                    .FirstOrDefault(x => x.Configuration.SubworkflowIdentifier == subWorkflowModelControl.SubworkflowIdentifier);
                if (subworkflowItem != null)
                {
                    subWorkflowModelControl.OpenEditor(subworkflowItem);
                }
                else
                {
                    this.CloseChildSubWorkflowModelControl();
                    return;
                }
            }

            this.Controls.OfType<SubWorkflowModelControl>().FirstOrDefault()?.ServerObjectVersionChanged();
        }

        private void CloseChildSubWorkflowModelControl()
        {
            // Closes any deeper nested editor first and this level's editor after it, so a chain
            // of nested editors closes from the bottom up.
            this.Controls.OfType<SubWorkflowModelControl>()
                .FirstOrDefault()?.CloseChildSubWorkflowModelControl();

            this.CloseSubworkflowEditor(force: true);
        }

        private void WorkflowModelControlDisposed(object sender, EventArgs e)
        {
            // Disposes the service only when it is the concrete type this control created.
            if (this.ApplicationPackageService is ApplicationPackageService service)
            {
                service.Dispose();
            }
        }

        public bool IsSubworkflowEditor { get; }

        /// <summary>
        /// Opens the swimlane settings dialog at the swimlane's config button. Senders other than a
        /// Swimlane are ignored. The form is bound with the editor identifier, which may be null,
        /// before the Save handler is attached and the form is shown.
        /// </summary>
        private async void SwimlaneContainerOnConfigButtonClicked(object sender, EventArgs eventArgs)
        {
            var swimlane = sender as Swimlane;
            if (swimlane == null)
                return;

            var form = new SwimLaneForm();
            // A read-only canvas opens the dialog read-only as well.
            form.SetIsEditable(this.ObjectCanvas.IsEditable);
            var hitArea = swimlane.SwimlaneButton.GetHitArea();

            // The anchor is the middle of the button's right edge, converted from workspace to
            // screen coordinates. For example, a hit area with Right 250, Top 100 and Height 30
            // gives workspace point (250, 115); the int casts drop any fractional part.
            form.AnchorPoint = this.ObjectCanvas.PointToScreen(this.ObjectCanvas.ScreenPointAtWorkspacePoint(new Point(
                (int)hitArea.Right,
                (int)(hitArea.Top + hitArea.Height / 2))));

            await form.Bind(swimlane, this.MyTagOrNull?.Identifier);

            form.Save += (s, args) =>
            {
                // The whole save is one revision, so one undo step reverts both the name and the
                // color.
                this.ObjectCanvas.RevisionManager.StartRevision("Save swimlane configuration");

                // With a null form name, the conditional call yields null, and `is not true` then
                // counts it as a changed name.
                var hasDifferentName = form.SwimlaneName?.Equals(swimlane.Name) is not true;
                var hasDifferentColor = form.SelectedColor.Equals(swimlane.BackColor) is not true;

                swimlane.Name = form.SwimlaneName;
                swimlane.BackColor = form.SelectedColor;

                // The canvas is marked dirty and repainted only when the name or color really
                // changed. Swimlane crossings are refreshed and the revision finished on every
                // save.
                if (hasDifferentName || hasDifferentColor)
                {
                    this.ObjectCanvas.IsDirty = true;
                    this.ObjectCanvas.Invalidate();
                }

                this.RefreshSwimlaneCrossings();
                this.ObjectCanvas.RevisionManager.FinishRevision(true);
            };

            // Falls back to the active form when the control is not hosted in a form, so the
            // dialog still has an owner.
            CoverForm.Show(this.ParentForm ?? Form.ActiveForm, form);
        }

        #endregion ctors

        /// <summary>
        /// Each chained assignment gives a context-menu item and its matching create item the same
        /// 16-pixel image. Annotation, offline resource and event have a single item each.
        /// </summary>
        private void SetupMenuIcons()
        {
            const int size = 16;
            this.assertionTaskToolStripMenuItem.Image = this.createAssertionTaskToolStripMenuItem.Image = ImageManager.GetImageBySize("assertion", size);
            this.assignmentToolStripMenuItem.Image = this.createAssignmentItemToolStripMenuItem.Image = ImageManager.GetImageBySize("assignment", size);
            this.checkpointToolStripMenuItem.Image = this.createCheckpointToolStripMenuItem.Image = ImageManager.GetImageBySize("checkpoint", size);
            this.machineTaskToolStripMenuItem.Image = this.createMachineTaskMenuItem.Image = ImageManager.GetImageBySize("machine-step", size);
            this.restCallToolStripMenuItem.Image = this.createRESTCallItemToolStripMenuItem.Image = ImageManager.GetImageBySize("rest", size);
            this.userTaskToolStripMenuItem.Image = this.createUserTaskToolStripMenuItem.Image = ImageManager.GetImageBySize("user", size);
            this.decisionTaskToolStripMenuItem.Image = this.createDecisionTaskToolStripMenuItem.Image = ImageManager.GetImageBySize("decision", size);
            this.logPointToolStripMenuItem.Image = this.createLogPointItemToolStripMenuItem.Image = ImageManager.GetImageBySize("logpoint", size);
            this.terminateStripMenuItem.Image = this.createTerminateItemToolStripMenuItem.Image = ImageManager.GetImageBySize("end", size);

            this.createAnnotationItemToolStripMenuItem.Image = ImageManager.GetImageBySize("annotation", size);
            this.tableItemToolStripMenuItem.Image = this.createTableToolStripMenuItem.Image = ImageManager.GetImageBySize("table", size);
            this.includedWorkflowToolStripMenuItem.Image = this.createIncludedWorkflowItemToolStripMenuItem.Image = ImageManager.GetImageBySize("included-workflow-item", size);
            this.joinStepToolStripMenuItem.Image = this.createJoinStepToolStripMenuItem.Image = ImageManager.GetImageBySize("join", size);
            this.splitStepToolStripMenuItem.Image = this.createSplitStepToolStripMenuItem.Image = ImageManager.GetImageBySize("split", size);
            this.scriptStepToolStripMenuItem.Image = this.createScriptStepToolStripMenuItem.Image = ImageManager.GetImageBySize("script", size);
            this.createOfflineResourceToolStripMenuItem.Image = ImageManager.GetImageBySize("suitcase", size);

            this.createEventStepToolStripMenuItem.Image = ImageManager.GetImageBySize("event", size);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Created before the adornment selectors are installed and before base.OnLoad raises
            // the Load event.
            this._adornmentNoBacking = SequenceArrowAdornment.CreateNoBackingAdornment();
            this.ObjectCanvas.ArrowAdornmentSelector = (SetAdornmentsForArrowItem);
            this.ObjectCanvas.BoundedItemAdornmentSelector = (SetAdornmentsForBoundedItem);

            base.OnLoad(e);
        }

        /// <summary>
        /// Pasted canvas items are accepted only when the canvas is in edit mode, is editable, and
        /// has no arrow being drawn. Dropped files are always accepted, and anything else is
        /// refused. If data carries both formats while the canvas is locked, it falls through to
        /// the file branch and still gets Copy.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            if ((e.Data.GetDataPresent(typeof(PasteBucket)) && this.ObjectCanvas.InEditMode) && (this.ObjectCanvas.IsEditable && !this.ObjectCanvas.HasNonCompleteArrow))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Repeats the OnDragEnter rules on every mouse move, so a state change during the drag,
        /// such as an arrow being started, updates the effect right away.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PasteBucket)) && this.ObjectCanvas.InEditMode && (this.ObjectCanvas.IsEditable && !this.ObjectCanvas.HasNonCompleteArrow))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
    }
}
