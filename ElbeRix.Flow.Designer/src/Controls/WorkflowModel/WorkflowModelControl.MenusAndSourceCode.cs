/*
 * Handles the workflow designer's context-menu and toolbar commands by routing each one to the
 * ObjectCanvas. The commands create items, draw and edit arrows, add or remove phases and
 * swimlanes, zoom, align, set colours, manage breakpoints, copy and paste, and select items.
 * Several edits here are wrapped in a RevisionManager StartRevision/FinishRevision(true) pair, so
 * the change made between them becomes one named undo step. canvasContextMenu_Opening sets which
 * items are enabled from the canvas state, its editability and the workflow type. When a nested
 * sub-workflow editor is open in _subworkflowControl, the front canvas and editor are found
 * recursively, and IsEditable and HighlightItem reach into it.
 */
using Engine.Scripting2;
using Newtonsoft.Json;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Runtime;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Connector.UI.Http.Rest;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Services.Breakpoints;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Util;
using ElbeRix.Framework.WinForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    public partial class WorkflowModelControl : UserControl
    {
        /// <summary>
        /// These handlers, through joinStepToolStripMenuItem_Click, go through CreateMenuItem,
        /// which hands the new item to InsertConnectable. The create handlers further down go
        /// through CreateItem instead, which has no insert call.
        /// </summary>
        private void terminateStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateTerminationStep);
        }

        private void assertionTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateAssertionTask);
        }

        private void tableItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateTable);
        }
        private void checkpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateCheckpoint);
        }

        private void includedWorkflowHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateIncludedWorkflow);
        }

        private void splitStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateSplitTask);
        }

        private void joinStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateJoinTask);
        }

        /// <summary>
        /// The creation function gets the mouse position in workspace coordinates and may return
        /// null. Creation and InsertConnectable both run inside the "Insert Item" revision, so a
        /// single undo reverts the whole insertion.
        /// </summary>
        private void CreateMenuItem(Func<PointF, ConnectableItem?> coreCreateFunc)
        {
            ObjectCanvas.RevisionManager.StartRevision("Insert Item");
            var newItem = coreCreateFunc(ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.InsertConnectable(newItem);
            ObjectCanvas.RevisionManager.FinishRevision(true);
            // Included workflows, split, join and end steps skip inline text editing after
            // insertion (end steps have no label); every other inserted item opens its text label for
            // editing straight away. The revision is already finished here, so the text edit is not
            // part of the insert undo step.
            if (!(newItem is IncludedWorkflowItem) && !(newItem is SplitTaskItem) && !(newItem is JoinTaskItem) && !(newItem is TerminateTaskItem))
            {
                ObjectCanvas.StartEditingText(ObjectCanvas.GetTextLabelOrNull(newItem));
            }
        }

        /// <summary>
        /// Each click flips the flag, so choosing the item twice restores the arrow's original
        /// setting. Nothing happens unless _currentArrow is a SequenceArrow.
        /// </summary>
        private void startTransactionHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentArrow is SequenceArrow arrow)
            {
                arrow.StartsTransaction = !arrow.StartsTransaction;
            }
        }

        /// <summary>
        /// Mirrors the start-transaction toggle and flips EndsTransaction on the current sequence
        /// arrow.
        /// </summary>
        private void endTransactionHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentArrow is SequenceArrow arrow)
            {
                arrow.EndsTransaction = !arrow.EndsTransaction;
            }
        }

        /// <summary>
        /// Runs each time the menu opens, so enabled states always reflect the current canvas
        /// state, editability and workflow type. Order matters here. The loop sets a baseline, and
        /// the later &amp;= lines can only turn items off. The specific assignments near the end
        /// overwrite anything set earlier.
        /// </summary>
        private void canvasContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Only items whose Text begins with "Create" are touched by this loop. Renaming a menu
            // item's text takes it out of this rule.
            foreach (var item in canvasContextMenu.Items
                .OfType<ToolStripMenuItem>()
                .Where(i => i.Text.StartsWith("Create")))
            {
                // True when the canvas state is None or the enum's default value, and the canvas
                // is editable.
                item.Enabled = ObjectCanvas.State.In(StateInformation.States.None, default(StateInformation.States)) && ObjectCanvas.IsEditable;
            }

            // Annotations use the stricter None-only check. This line replaces any value the loop
            // gave the item.
            createAnnotationItemToolStripMenuItem.Enabled = ObjectCanvas.State == StateInformation.States.None && ObjectCanvas.IsEditable;

            // User tasks and checkpoints are not offered in a reusable workflow. Because of &=, an
            // item the loop already disabled stays disabled. Example: a reusable workflow in state
            // None that is editable gets true from the loop, then false here.
            createUserTaskToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.ReusableWorkflow);
            createCheckpointToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.ReusableWorkflow);
            // Nor are they, or event steps, offered in a sub-workflow.
            createUserTaskToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.SubWorkflow);
            createCheckpointToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.SubWorkflow);
            createEventStepToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.SubWorkflow);

            // The chained assignment gives all nine items the same value: idle state and editable.
            addPhaseOnLeftMenuItem.Enabled =
                addPhaseOnRightMenuItem.Enabled =
                removePhaseMenuItem.Enabled =
                removeSwimlaneMenuItem.Enabled =
                pasteToolStripMenuItem.Enabled =
                alignAutomaticallyMenuItem.Enabled =
                showDebugInformationToolStripMenuItem.Enabled =
                checkForErrorsToolStripMenuItem.Enabled =
                workflowsToolStripMenuItem.Enabled =
                    ObjectCanvas.State == StateInformation.States.None && ObjectCanvas.IsEditable;

            // This must follow the chained assignment, which would otherwise overwrite it.
            // Removing a swimlane needs a swimlane under the cursor.
            if (ObjectCanvas.SwimlaneContainer.SwimlaneAtPointOrNull(ObjectCanvas.CurrentWorkspaceMousePosition) == null)
            {
                removeSwimlaneMenuItem.Enabled = false;
            }

            // Controls visibility rather than enabled state, so the item is hidden entirely while
            // breakpoints are not shown.
            deleteAllBreakpointsToolStripMenuItem.Visible = BreakpointsService.AreBreakpointsVisible();

            // Zoom depends only on the idle state, not on IsEditable, so a read-only workflow can
            // still be zoomed.
            ZoomInMenuItem.Enabled = ZoomOutMenuItem.Enabled = (ObjectCanvas.State == StateInformation.States.None);
        }

        /// <summary>
        /// These handlers use CreateItem. There the creation function must place the item on the
        /// canvas itself, since CreateItem does not insert it.
        /// </summary>
        private void CreateMachineTaskMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateMachineTask);
        }

        private void createEventStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateEvent);
        }

        private void CreateUserTaskMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateUserTask);
        }

        private void CreateDecisionTaskMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateDecisionTask);
        }

        private void CreateTerminateStepMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateTerminationStep);
        }
        private void CreateAssertionTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateAssertionTask);
        }
        private void createAssignmentItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateAssignment);
        }

        private void createTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateTable);
        }
        private void createCheckpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateCheckpoint);
        }
        private void createLogPointItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateLogPointItem);
        }
        private void CreateAnnotationItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateAnnotationItem);
        }

        private void createScriptStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateScriptTask);
        }

        private void createSplitStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateSplitTask);
        }

        private void createJoinStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateJoinTask);
        }

        private void CreateIncludedWorkflowItemToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            CreateItem(CreateIncludedWorkflow);
        }

        private void createOfflineResourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateItem(CreateOfflineResource);
        }

        /// <summary>
        /// Wraps creation in the "Create Item" revision, then opens inline text editing. An
        /// annotation is edited as its own text. Any other item is edited through its text label,
        /// and only if it has one. Text editing starts after the revision has finished.
        /// </summary>
        private void CreateItem(Func<PointF, CanvasItem?> coreCreateFunc)
        {
            ObjectCanvas.RevisionManager.StartRevision("Create Item");
            var createdItem = coreCreateFunc(ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.RevisionManager.FinishRevision(true);

            // Handled first and returned early, because the annotation itself is the editable text
            // rather than a separate label.
            if (createdItem is AnnotationItem annItem)
            {
                ObjectCanvas.StartEditingText(annItem);
                return;
            }

            if (ObjectCanvas.GetTextLabelOrNull(createdItem!) != null)
            {
                ObjectCanvas.StartEditingText(ObjectCanvas.GetTextLabelOrNull(createdItem!));
            }
        }

        /// <summary>
        /// Zooms around the last mouse-down point rather than the current mouse position.
        /// </summary>
        private void ZoomInMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.ZoomIn(ObjectCanvas.MouseDownPoint);
        }

        private void ZoomOutMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.ZoomOut(ObjectCanvas.MouseDownPoint);
        }

        /// <summary>
        /// Passes the menu item's Checked state as it stands when the click is handled.
        /// </summary>
        private void AlignAutomaticallyMenuItem_Click(object sender, EventArgs e)
        {
            SetAutoAlign(alignAutomaticallyMenuItem.Checked);
        }

        /// <summary>
        /// The whole re-layout sits in one revision, so a single undo restores every item's
        /// previous position.
        /// </summary>
        private void AlignEverythingMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RevisionManager.StartRevision("Auto align");
            ObjectCanvas.AlignEverything();
            ObjectCanvas.RevisionManager.FinishRevision(true);
        }

        /// <summary>
        /// Raises CreateNewWorkflow for the host to handle. With no subscriber, nothing happens.
        /// </summary>
        private void NewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateNewWorkflow?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<OpenObjectEventArgs> TryOpenVersion;

        /// <summary>
        /// Only a selected image item that lies under the current mouse position is used. The
        /// variables form opens modeless and is bound to this control and that item. If no such
        /// item exists, nothing opens.
        /// </summary>
        private void viewContractHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedImageItem = ObjectCanvas.GetSelectedItems()
                .OfType<ImageItem>().FirstOrDefault(ii => ii.HitTest(ObjectCanvas.CurrentWorkspaceMousePosition));
            if (selectedImageItem != null)
            {
                var frm = new VariablesForm();
                frm.Bind(this, selectedImageItem);
                frm.Show();
            }
        }

        /// <summary>
        /// Acts only on Yes. After clearing, AddInitialStep is called so the workflow again has its
        /// initial step.
        /// </summary>
        private void ClearMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to remove all items in this workflow?", "Clear workflow", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ObjectCanvas.Clear();
                AddInitialStep();
            }
        }

        private void CopyMenuItem_Click(object sender, EventArgs e)
        {
            CopyItemsToClipBoard(ObjectCanvas);
        }

        /// <summary>
        /// Copies the menu item's Checked state into the canvas flag. It then invalidates the
        /// canvas so the next paint shows or hides the debug information.
        /// </summary>
        private void ShowDebugInformationMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.ShowDebug = showDebugInformationToolStripMenuItem.Checked;
            ObjectCanvas.Invalidate();
        }

        private void PasteMenuItem_Click(object sender, EventArgs e)
        {
            PasteFromClipBoard(ObjectCanvas);
        }

        /// <summary>
        /// Removes the swimlane under the cursor inside its own revision. The canvas is repainted
        /// after the revision finishes.
        /// </summary>
        private void removeSwimlaneMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RevisionManager.StartRevision("Remove swimlane");
            RemoveSwimLane(ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.RevisionManager.FinishRevision(true);
            ObjectCanvas.Invalidate();
        }

        /// <summary>
        /// The new phase is placed relative to the phase at the current mouse position. The
        /// right-hand variant below works the same way.
        /// </summary>
        private void addPhaseOnLeftMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RevisionManager.StartRevision("Add phase on left");
            ObjectCanvas.SwimlanePhaseContainer.AddPhaseOnLeft(this.ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.RevisionManager.FinishRevision(true);
            ObjectCanvas.Invalidate();
        }

        private void addPhaseOnRightMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RevisionManager.StartRevision("Add phase on right");
            ObjectCanvas.SwimlanePhaseContainer.AddPhaseOnRight(this.ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.RevisionManager.FinishRevision(true);
            ObjectCanvas.Invalidate();
        }

        /// <summary>
        /// Removes the phases found at the mouse position as one undoable step, then repaints.
        /// </summary>
        private void removePhaseMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RevisionManager.StartRevision("Remove phase");
            RemovePhases(ObjectCanvas.CurrentWorkspaceMousePosition);
            ObjectCanvas.RevisionManager.FinishRevision(true);
            ObjectCanvas.Invalidate();
        }
        private void deleteAllBreakpointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BreakpointsService.DeleteAllBreakpoints(ObjectCanvas);
        }

        /// <summary>
        /// The true argument asks UpdateErrorList for an explicit check. The async void handler
        /// lets the UI thread continue while the check runs.
        /// </summary>
        private async void checkForErrorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await UpdateErrorList(true);
        }

        /// <summary>
        /// The source view opens only when the local feature set has FlowFeature.NewDesigner.
        /// Otherwise the click does nothing.
        /// </summary>
        private void viewCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FeatureSet.Local.HasFeature(ElbeRix.Coding.FeatureFlags.FlowFeature.NewDesigner))
            {
                ShowSourceCodeEditor();
            }
        }

        /// <summary>
        /// Unlike the view-contract handler, this ignores the mouse position. It edits the first
        /// image item among the selected items and arrows.
        /// </summary>
        private async void editConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedImageItem = ObjectCanvas.GetSelectedItemsAndArrows()
                .Where(i => i is ImageItem)
                .Cast<ImageItem>()
                .FirstOrDefault();
            if (selectedImageItem != null)
            {
                await EditItem(selectedImageItem);
            }
        }

        /// <summary>
        /// Starts interactive drawing of an arrow of the given type on the canvas. The next two
        /// handlers differ only in the type argument.
        /// </summary>
        private void addSequenceArrowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.StartArrow<SequenceArrow>();
        }

        private void addBezierSequenceArrowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.StartArrow<BezierSequenceArrow>();
        }

        private void addDataArrowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.StartArrow<DataArrow>();
        }

        private void deleteItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedItems();
        }

        private void DeleteSelectedItems()
        {
            ObjectCanvas.DeleteSelectedItems("Remove item(s)");
        }

        /// <summary>
        /// Both add-point handlers call the same canvas method and differ only in the revision
        /// label they pass.
        /// </summary>
        private void addPointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.AddPointToArrow("Add point");
        }

        private void addControlPointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.AddPointToArrow("Add control point");
        }

        private void removePointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RemovePointFromArrow("Remove point");
        }

        private void removeArrowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectCanvas.RemoveArrow("Remove arrow");
        }

        /// <summary>
        /// Uses the first selected bounded item as the anchor and replaces the selection with every
        /// bounded item whose centre X is at or right of the anchor's. The anchor itself is
        /// included. Example: with the anchor at X 200, items at 150, 200 and 350 leave 200 and 350
        /// selected. ToArray takes the snapshot before the selection changes.
        /// </summary>
        private void selectEverythingEastOfItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var item = ObjectCanvas.GetSelectedItemsAndArrows().FirstOrDefault(i => i is BoundedItem) as BoundedItem;
            if (item == null)
            {
                return;
            }

            ObjectCanvas.ClearSelection();
            foreach (var boundedItem in ObjectCanvas.Items.OfType<BoundedItem>().Where(i => i.Center.X >= item.Center.X).ToArray())
            {
                ObjectCanvas.SelectItem(boundedItem, true);
            }
        }

        /// <summary>
        /// The mirror of the east selection, using &lt;= so that items at or left of the anchor's
        /// centre are selected, the anchor included.
        /// </summary>
        private void selectEverythingWestOfItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var item = ObjectCanvas.GetSelectedItemsAndArrows().FirstOrDefault(i => i is BoundedItem) as BoundedItem;
            if (item == null)
            {
                return;
            }

            ObjectCanvas.ClearSelection();
            foreach (var boundedItem in ObjectCanvas.Items.OfType<BoundedItem>().Where(i => i.Center.X <= item.Center.X).ToArray())
            {
                ObjectCanvas.SelectItem(boundedItem, true);
            }
        }

        private void toggleBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleBreakpoint();
        }

        /// <summary>
        /// Each colour item passes its ImageItem colour value to SetSelectedItemColor. The none
        /// item below passes ImageItemColor.None.
        /// </summary>
        private void redMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedItemColor(ImageItem.ImageItemColor.Red);
        }

        private void greenMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedItemColor(ImageItem.ImageItemColor.Green);
        }

        private void blueMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedItemColor(ImageItem.ImageItemColor.Blue);
        }

        private void yellowMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedItemColor(ImageItem.ImageItemColor.Yellow);
        }

        private void noneMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedItemColor(ImageItem.ImageItemColor.None);
        }

        private void sourceCodeToolStripBtnUndo_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnRedo_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnCopy_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnCut_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnPaste_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnGotoLine_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnReplace_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnSelectAll_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnSearch_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Answering No leaves everything unchanged. Otherwise the undo/redo and clipboard buttons
        /// are refreshed.
        /// </summary>
        private void sourceCodeToolStripBtnEnableEditing_Click(object sender, EventArgs e)
        {
            if (DialogResult.No == MessageBox.Show("You are about to enable source code editing. Are you sure you want to continue?", "Advanced operation", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                return;
            }

            UpdateSourceCodeUndoRedoButtonStatuses();
            UpdateSourceCodeClipboardButtonStatuses();
        }

        private async void sourceCodeToolStripBtnApplyChanges_Click(object sender, EventArgs e)
        {
        }

        private void sourceCodeToolStripBtnRevertChanges_Click(object sender, EventArgs e)
        {
        }

        private void CheckForErrors()
        {
        }

        private void SourceCodeEditorKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void SourceCodeEditorKeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Text changes can alter what undo and redo can do, so their buttons are refreshed here.
        /// </summary>
        private void SourceCodeEditorTextChanged(object sender, EventArgs e)
        {
            UpdateSourceCodeUndoRedoButtonStatuses();
        }

        /// <summary>
        /// The selection decides what copy and cut can act on, so the clipboard buttons are
        /// refreshed.
        /// </summary>
        private void SourceCodeEditorSelectionChanged(object sender, EventArgs e)
        {
            UpdateSourceCodeClipboardButtonStatuses();
        }

        private void ViewDesignerContextMenuItem_Click(object sender, EventArgs e)
        {
            HideSourceCodeEditor();
        }

        private void UpdateSourceCodeEditorMarginWidth()
        {
        }

        private void UpdateSourceCodeUndoRedoButtonStatuses()
        {
        }

        private void UpdateSourceCodeClipboardButtonStatuses()
        {
        }

        private void ShowSourceCodeEditor(string sourceCode = "")
        {
        }

        internal async void HideSourceCodeEditor()
        {
        }

        /// <summary>
        /// Stores the two heights in fields for the source-code editor layout to read.
        /// </summary>
        internal void SetSourceCodeEditorPanelHeights(int menuPanelHeight, int readOnlyPanelHeight)
        {
            this.menuPanelHeight = menuPanelHeight;
            this.readOnlyPanelHeight = readOnlyPanelHeight;
        }

        internal void SetSourceCodeEditorReadOnlyPanelVisibility(bool isReadOnlyPanelVisible)
        {
            this.isReadOnlyPanelVisible = isReadOnlyPanelVisible;
        }

        /// <summary>
        /// The server data is passed straight on as the text for the source-code editor.
        /// </summary>
        public void LoadSourceCode(string serverData)
        {
            ShowSourceCodeEditor(serverData);
        }

        /// <summary>
        /// If the item is not on this canvas, the sub-workflow item whose CanHighlightItem accepts
        /// it is opened. The call then recurses into that editor, which the ! assumes
        /// OpenSubworkflowEditor has set. If no such item matches, nothing happens. For an item on
        /// this canvas, a bounded item closes any open sub-workflow editor before it is selected
        /// and centred. An arrow selects and centres its sink item instead.
        /// </summary>
        internal void HighlightItem(CanvasItem item)
        {
            if (!ObjectCanvas.Items.Contains(item))
            {
                var subWorkflowItem = ObjectCanvas.Items.OfType<SubworkflowItem>().FirstOrDefault(i => i.CanHighlightItem(item));
                if (subWorkflowItem != null)
                {
                    OpenSubworkflowEditor(subWorkflowItem);
                    _subworkflowControl!.HighlightItem(item);
                }
                return;
            }

            if (item is BoundedItem boundedItem)
            {
                if (_subworkflowControl != null)
                {
                    CloseSubworkflowEditor(false);
                }

                ObjectCanvas.SelectItem(boundedItem, false);
                ObjectCanvas.CenterOnItem(boundedItem);
            }

            if (item is ArrowItem arrowItem)
            {
                ObjectCanvas.SelectItem(arrowItem.SinkItem, false);
                ObjectCanvas.CenterOnItem(arrowItem.SinkItem);
            }
        }

        /// <summary>
        /// EditStatusChanged is raised only on an actual change, with a null sender, before the new
        /// value is stored. A handler that reads ObjectCanvas.IsEditable still sees the old value.
        /// The value is then copied to the open sub-workflow's canvas directly, not through that
        /// control's IsEditable.
        /// </summary>
        public bool IsEditable
        {
            get => ObjectCanvas.IsEditable;
            set
            {
                if (ObjectCanvas.IsEditable != value)
                {
                    EditStatusChanged?.Invoke(null, value);
                }

                ObjectCanvas.IsEditable = value;
                if (_subworkflowControl != null)
                {
                    _subworkflowControl.ObjectCanvas.IsEditable = value;
                }
            }
        }

        private async void objectCanvas_ReplaceVersionDependency(object sender, ObjectCanvas.CanvasItemReplaceVersionDependencyEventArgs e)
        {
        }

        /// <summary>
        /// Follows the chain of open sub-workflow editors down to the deepest one. Example: main,
        /// then sub A, then sub B returns B's canvas. With none open it returns this control's
        /// canvas. GetFrontTopMostEditor below walks the same chain to return the control.
        /// </summary>
        public ObjectCanvas GetFrontMostObjectCanvas()
        {
            if (_subworkflowControl == null)
            {
                return ObjectCanvas;
            }

            return _subworkflowControl.GetFrontMostObjectCanvas();
        }

        public WorkflowModelControl GetFrontTopMostEditor()
        {
            if (_subworkflowControl == null)
            {
                return this;
            }

            return _subworkflowControl.GetFrontTopMostEditor();
        }

        /// <summary>
        /// After any canvas action-menu action, the error list is refreshed with UpdateErrorList's
        /// default argument.
        /// </summary>
        private async void objectCanvas_ActionMenuPostAction(object sender, EventArgs e)
        {
            await UpdateErrorList();
        }

        /// <summary>
        /// The item is centred on the given workspace point, gets a text label with its default
        /// text, and is added through AddInContext. CreateMenuItem later skips text editing for
        /// this item type. CreateItem, however, starts editing its label, because the label exists.
        /// </summary>
        private IncludedWorkflowItem CreateIncludedWorkflow(PointF location)
        {
            var includedWorkflow = new IncludedWorkflowItem { Center = location };
            ObjectCanvas.CreateTextLabel(includedWorkflow, CreateDefaultTextForTextLabel(includedWorkflow));
            ObjectCanvas.AddInContext(includedWorkflow);
            return includedWorkflow;
        }
    }
}
