using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// The document tab of one opened app: a workflow canvas or a script module editor under a
    /// toolbar that starts editing, saves the design to the cloud and commits it as a version.
    /// </summary>
    public class FlowCanvasDockable : FlowDockContent
    {
        private readonly IApplicationPackageService applicationPackageService;
        private readonly WorkflowDocumentPresenter presenter;
        private readonly Either<WorkflowModelControl, ModuleEditorControl> editor;
        private readonly bool isReadOnly;
        private readonly string webClientUrl;
        private readonly string windowsClientUrl;
        private readonly Autosaver autosaver;
        private readonly ToolStrip toolStrip;
        private readonly ToolStripButton editButton;
        private readonly ToolStripButton saveButton;
        private readonly ToolStripButton commitButton;
        private readonly ToolStripButton refreshComponentsButton;
        private readonly ToolStripButton stopButton;
        private bool saving;

        public event EventHandler StopRunningWorkflow;
        public event EventHandler UpdatePanels;
        public event EventHandler<StartEditArgs> NewVersionStarted;
        public event EventHandler<Guid> ReloadServerObject;
        public event EventHandler<DesignerVersionIdentifier> ToggleToVersion;
        public event EventHandler ComponentsRefreshed;
        public event EventHandler<FlowAppReference> ComponentOpened;

        /// <summary>
        /// Raised with the new state when the tab turns editable or read-only, so that open step
        /// editors owned by it follow.
        /// </summary>
        public event EventHandler<bool> EditStatusChanged;

        public FlowCanvasDockable(
            IApplicationPackageService applicationPackageService,
            WorkflowDocumentPresenter presenter,
            IAppEditorPresenter editorPresenter,
            Either<WorkflowModelControl, ModuleEditorControl> editor,
            bool isReadOnly,
            FlowAppReference appReference,
            string webClientUrl,
            string windowsClientUrl,
            Autosaver autosaver)
        {
            this.applicationPackageService = applicationPackageService;
            this.presenter = presenter;
            this.EditorPresenter = editorPresenter;
            this.editor = editor;
            this.isReadOnly = isReadOnly;
            this.AppReference = appReference;
            this.webClientUrl = webClientUrl;
            this.windowsClientUrl = windowsClientUrl;
            this.autosaver = autosaver;

            editButton = new ToolStripButton("Edit", null, async (s, e) => await StartEdit(false));
            saveButton = new ToolStripButton("Save", null, (s, e) => StartSave());
            commitButton = new ToolStripButton("Commit", null, (s, e) => StartCommit());
            refreshComponentsButton = new ToolStripButton("Refresh components", null, async (s, e) => await RefreshComponents());
            stopButton = new ToolStripButton("Stop", null, (s, e) => StopRunningWorkflow?.Invoke(this, EventArgs.Empty)) { Visible = false };
            toolStrip = new ToolStrip
            {
                Dock = DockStyle.Top,
                GripStyle = ToolStripGripStyle.Hidden
            };
            // Mono draws none of the items handed to ToolStrip's constructor; added ones show.
            toolStrip.Items.AddRange(new ToolStripItem[] { editButton, saveButton, commitButton, refreshComponentsButton, stopButton });

            var editorControl = editor.Match<Control>(w => w, m => m);
            editorControl.Dock = DockStyle.Fill;
            // The fill control is added first so that the toolbar docks above it.
            Controls.Add(editorControl);
            Controls.Add(toolStrip);

            editor.Switch(
                w =>
                {
                    w.BecameDirty += async (s, e) => await UpdateMenuButtonState();
                    w.Changed += (s, e) => OnChanged();
                },
                m => { });

            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
        }

        /// <summary>
        /// Tells the debugger's messages of this tab apart from those of other tabs.
        /// </summary>
        public Guid Key { get; } = Guid.NewGuid();

        public FlowAppReference AppReference { get; }

        public IAppEditorPresenter EditorPresenter { get; }

        public WorkflowModelControl WorkflowEditor => editor.Left().TryGetValue(out var w) ? w : null;

        public ModuleEditorControl ModuleEditor => editor.Right().TryGetValue(out var m) ? m : null;

        public bool IsDirty => editor.Match(w => w.IsDirty, m => m.IsDirty);

        private bool IsEditable => !isReadOnly && AppReference.Edit && !EditorPresenter.IsReadOnly();

        /// <summary>
        /// Whether a step editor opened from this tab may offer to start editing.
        /// </summary>
        public bool IsEditableFromTaskEditor()
        {
            return !isReadOnly && !EditorPresenter.IsReadOnly();
        }

        /// <summary>
        /// Makes the tab editable. A tab opened on an older version or by another user's lock
        /// cannot be edited here and fails; one that is editable already succeeds at once.
        /// </summary>
        public Task<StartEditResult> StartEdit(bool fromTaskEditor)
        {
            if (saving)
            {
                return Task.FromResult(StartEditResult.InProgress);
            }

            if (isReadOnly || !AppReference.Edit || EditorPresenter.IsReadOnly())
            {
                return Task.FromResult(StartEditResult.Failure);
            }

            editor.Switch(w => w.IsEditable = true, m => m.Enabled = true);
            NewVersionStarted?.Invoke(this, new StartEditArgs(AppReference.AppId, AppReference.AppVersion));
            EditStatusChanged?.Invoke(this, true);
            _ = UpdateMenuButtonState();
            return Task.FromResult(StartEditResult.Success);
        }

        /// <summary>
        /// Saves the design to the cloud; the autosaved copy is dropped once the save went through.
        /// Failures are shown to the user.
        /// </summary>
        public async void StartSave()
        {
            await Save();
        }

        /// <summary>
        /// Asks for a commit message and commits the saved design as a new version. Unsaved
        /// changes are saved first.
        /// </summary>
        public async void StartCommit()
        {
            if (saving || !IsEditable || (IsDirty && !await Save()))
            {
                return;
            }

            var commitForm = new CommitForm
            {
                AnchorPoint = toolStrip.PointToScreen(new System.Drawing.Point(commitButton.Bounds.Left + commitButton.Width / 2, commitButton.Bounds.Bottom))
            };
            commitForm.Commit += async (s, message) =>
            {
                saving = true;
                try
                {
                    await EditorPresenter.Commit(message);
                    ReloadServerObject?.Invoke(this, AppReference.AppId);
                    UpdatePanels?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Commit failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    saving = false;
                    await UpdateMenuButtonState();
                }
            };
            commitForm.Show(this);
        }

        private async Task<bool> Save()
        {
            if (saving || !IsEditable)
            {
                return false;
            }

            saving = true;
            try
            {
                await editor.Match(SaveWorkflow, SaveModule);
                editor.Switch(w => w.IsDirty = false, m => m.IsDirty = false);
                autosaver?.Clear(AppReference);
                UpdatePanels?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Save failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                saving = false;
                await UpdateMenuButtonState();
            }
        }

        /// <summary>
        /// Enables the toolbar buttons that fit the tab's state: editing can start on a read-only
        /// tab, saving needs changes and committing needs a saved design.
        /// </summary>
        public Task UpdateMenuButtonState()
        {
            var editable = IsEditable && editor.Match(w => w.IsEditable, m => m.Enabled);
            editButton.Visible = !isReadOnly && !editable;
            editButton.Enabled = IsEditableFromTaskEditor() && AppReference.Edit;
            saveButton.Enabled = editable && IsDirty && !saving;
            commitButton.Enabled = editable && !saving;
            refreshComponentsButton.Visible = WorkflowEditor != null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called once a save reached the server: the saved design can now be committed.
        /// </summary>
        public void EnableCommitButton()
        {
            commitButton.Enabled = IsEditable && !saving;
        }

        /// <summary>
        /// Shows the stop button while a test run of this tab's workflow is going on.
        /// </summary>
        public void SetRunning(bool running)
        {
            stopButton.Visible = running;
        }

        /// <summary>
        /// Fetches the package's components again and tells the elements panel.
        /// </summary>
        public async Task RefreshComponents()
        {
            await EditorPresenter.RefreshComponents();
            ComponentsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each change is autosaved, so the copy offered after a crash holds the last change whole.
        /// </summary>
        private void OnChanged()
        {
            if (autosaver != null && WorkflowEditor != null)
            {
                autosaver.Save(AppReference, new ETagged<string>(ModelSerializer.SerializeCanvas(WorkflowEditor), EditorPresenter.CurrentEtag));
            }
        }

        private async Task SaveWorkflow(WorkflowModelControl workflowEditor)
        {
            var data = ModelSerializer.SerializeCanvas(workflowEditor);
            // The analysis supplies the provider with the suitcases and the phrasebook that the compiler reads too.
            var itemsProvider = new WorkflowItemsProvider();
            var problems = (await workflowEditor.FindProblems(itemsProvider)).ToList();
            var numberOfErrors = problems.Count(p => p.Severity == WorkflowProblemSeverity.Blocker);

            // Only a workflow without blockers compiles; the design is saved either way.
            string executionData = null;
            string tasksData = null;
            if (numberOfErrors == 0)
            {
                var result = WorkflowCompiler.CompileForRuntime(AppReference.AppId, AppReference.AppVersion, workflowEditor, itemsProvider);
                // A tab opened from the cloud has no server session, and so no session presenter: the
                // designer's own client context packs then, as a session's client would.
                var clientContext = presenter?.ClientContext ?? FlowClientContext.ForDesigner();
                executionData = clientContext.PackAndWrite(result.Workflow);
                tasksData = clientContext.PackAndWrite(result.ConnectorTasks);
            }

            var initialStep = workflowEditor.InitialStepItem.Configuration;
            var outputs = workflowEditor.WorkflowHeader?.OutputVariableCollection?.WorkflowVariableCollection ?? WorkflowVariableCollection.Empty();
            var resultType = new RecordVariable("_", outputs).ToType().Name;
            var componentUsages = workflowEditor.ObjectCanvas.Items.OfType<IncludedWorkflowItem>()
                .Select(i => i.Configuration)
                .Where(c => c != null)
                .Select(c => new ComponentUsage(c.ComponentId, null, null, false))
                .ToList();

            await EditorPresenter.Save(
                initialStep?.ParameterTypeExpression ?? "{}",
                resultType,
                componentUsages,
                numberOfErrors,
                initialStep?.InboxItemConfiguration != null,
                workflowEditor.ObjectCanvas.Items.OfType<SuitcaseItem>().Any(),
                data,
                executionData,
                tasksData);
        }

        private async Task SaveModule(ModuleEditorControl moduleEditor)
        {
            var data = ModelSerializer.SerializeModule(moduleEditor.Source, moduleEditor.ModuleName);
            await EditorPresenter.Save(null, null, Enumerable.Empty<ComponentUsage>(), 0, false, false, data, null, null);
        }
    }
}
