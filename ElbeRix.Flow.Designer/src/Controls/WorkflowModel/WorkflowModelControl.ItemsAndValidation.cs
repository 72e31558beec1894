using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Icons;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    /// <summary>
    /// Provides a complete flow editor canvas.
    /// </summary>
    public partial class WorkflowModelControl
    {
        #region Validation

        /// <summary>
        /// Updates which items are disabled, termination steps can only be on workflow components
        /// that are called, and modules items only on modules. Everything else is only allowed to be
        /// in the same flow as a 'initial step'.
        /// </summary>
        internal void UpdateDisabledItems()
        {
            // Only the first initial step found is used as the root of the walk; any further
            // initial steps are reached only if they are connected to it.
            var initialStep = ObjectCanvas.Items.OfType<InitialStepItem>().FirstOrDefault();

            // Without an initial step nothing is changed, so the disabled state left by the
            // previous run stays as it was.
            if (initialStep == null) return;

            //Disable all
            foreach (var item in ObjectCanvas.Items.Where(i => i is ConnectableItem || i is ArrowItem))
            {
                // Suitcase and module items are kept enabled here, even when nothing connects them
                // to the initial step.
                if (item is SuitcaseItem || item is ModuleItem)
                    item.Disabled = false;
                else
                    item.Disabled = true;
            }

            // The walk can only enable, so every walked item and arrow must be disabled first.
            // Otherwise items that were cut off since the last run would stay enabled.
            EnableConnectedItems(initialStep);

            // This runs after the walk because a label takes its state from its parent. A label
            // with no parent is always disabled.
            foreach (var textLabel in ObjectCanvas.Items.OfType<TextLabelItem>())
                textLabel.Disabled = textLabel.ParentItem == null || textLabel.ParentItem.Disabled;
        }

        /// <summary>
        /// Enables all connected items to the given item. Used for selective activation/deactivation.
        /// </summary>
        /// <param name="item">The item to start from.</param>
        private void EnableConnectedItems(ConnectableItem item)
        {
            // Marking the item before looking at its connections stops the recursion from coming
            // back to it. This also ends the walk on cycles such as loops back to a decision.
            item.Disabled = false;
            foreach (var connection in item.Connections)
            {
                // An arrow is followed forward only when its validation directions include
                // Downstream and it has a target.
                if (connection.IsOutgoing && (connection.Arrow.ValidationDirections & ArrowItem.ValidationDirectionValues.Downstream) == ArrowItem.ValidationDirectionValues.Downstream && connection.Arrow.TargetItem != null)
                {
                    // Sequence arrows should only be walked over to sequence items.
                    if (!(connection.Arrow is SequenceArrow) ||
                        item.InboundConnections.Any(c => c.Arrow is SequenceArrow) ||
                        item is InitialStepItem)
                    {
                        // Only disabled targets are walked into, so each item is entered at most
                        // once. The recursion depth grows with the length of the longest chain
                        // walked.
                        if (connection.Arrow.TargetItem.Disabled)
                        {
                            connection.Arrow.Disabled = false;
                            EnableConnectedItems(connection.Arrow.TargetItem);
                            // After the arrow is followed, the enable check at the bottom is
                            // skipped for this connection.
                            continue;
                        }
                    }
                }

                // The backward walk uses the same rule with Upstream and SinkItem. It lets items
                // that feed an enabled item, through a non-sequence arrow, become enabled too.
                if (connection.IsIncoming && (connection.Arrow.ValidationDirections & ArrowItem.ValidationDirectionValues.Upstream) == ArrowItem.ValidationDirectionValues.Upstream && connection.Arrow.SinkItem != null)
                {
                    // Sequence arrows should only be walked backwards from sequence items.
                    if (!(connection.Arrow is SequenceArrow) ||
                         item.OutboundConnections.Any(c => c.Arrow is SequenceArrow))
                    {
                        if (connection.Arrow.SinkItem.Disabled)
                        {
                            connection.Arrow.Disabled = false;
                            EnableConnectedItems(connection.Arrow.SinkItem);
                            continue;
                        }
                    }
                }

                // To enable arrows between already enabled items, we would actually have to
                // go over all arrows when about to enable one and check if the source and target
                // items have already been enabled.
                // However, it is enough to enable them when just one of the items is enabled, beacuse
                // if we are walking over eg. a decision task, the next items would only be walked over
                // if the sequence arrow from the current item to the decision is already enabled.
                if (connection.Arrow.TargetItem != null &&
                    !connection.Arrow.TargetItem.Disabled &&
                    connection.Arrow.SinkItem != null &&
                    !connection.Arrow.SinkItem.Disabled)
                {
                    // Sequence arrows should only be walked over to/from sequence items.
                    if (connection.Arrow is SequenceArrow)
                    {
                        // A sequence arrow between two enabled items is only enabled when the
                        // current item is itself reached by a sequence arrow. The initial step has
                        // no such exception here.
                        if (!item.InboundConnections.Any(c => c.Arrow is SequenceArrow))
                            continue;
                    }

                    connection.Arrow.Disabled = false;
                }
            }
        }

        #endregion

        private void SetSelectedItemColor(ImageItem.ImageItemColor color)
        {
            // All colour changes go into one revision, so a single undo reverts the whole
            // selection.
            ObjectCanvas.RevisionManager.StartRevision("Change Item Color");
            // Arrows and items that are not ImageItem are ignored. With nothing matching selected,
            // IsDirty is left unchanged.
            foreach (var item in ObjectCanvas.GetSelectedItemsAndArrows().Where(i => i is ImageItem).Cast<ImageItem>())
            {
                item.ItemColor = color;
                ObjectCanvas.Invalidate();

                IsDirty = true;
            }
            ObjectCanvas.RevisionManager.FinishRevision(true);
        }

        internal void SetAutoAlign(bool align)
        {
            this.alignAutomaticallyMenuItem.Checked = align;
            // Aligning everything by hand is offered only while automatic alignment is off.
            this.alignEverythingMenuItem.Enabled = !align;
            this.ObjectCanvas.AutoAlign = align;
        }

        internal void InvokeComponentOpened(Asset component)
        {
            ComponentOpened?.Invoke(this, component);
        }

        internal void InvokeComponentViewed(Asset component)
        {
            ComponentViewed?.Invoke(this, component);
        }

        private MachineTaskItem CreateMachineTask(PointF location)
        {
            return CreateImageItemDefaults(new MachineTaskItem() { Center = location});
        }

        private RestCallItem CreateRestCallTask(PointF location)
        {
            return CreateImageItemDefaults(new RestCallItem() { Center = location});
        }

        private AssignmentItem CreateAssignment(PointF location)
        {
            return CreateImageItemDefaults(new AssignmentItem() { Center = location});
        }

        private EventItem CreateEvent(PointF location)
        {
            return CreateImageItemDefaults(new EventItem() { Center = location});
        }

        private TableItem CreateTable(PointF location)
        {
            return CreateImageItemDefaults(new TableItem() { Center = location});
        }

        private CheckpointItem CreateCheckpoint(PointF location)
        {
            return CreateImageItemDefaults(new CheckpointItem() { Center = location});
        }

        private UserTaskItem CreateUserTask(PointF location)
        {
            return CreateImageItemDefaults(new UserTaskItem() { Center = location});
        }

        private ScriptTaskItem CreateScriptTask(PointF location)
        {
            return CreateImageItemDefaults(new ScriptTaskItem() { Center = location});
        }

        private DecisionTaskItem CreateDecisionTask(PointF location)
        {
            return CreateImageItemDefaults(new DecisionTaskItem() { Center = location});
        }

        private AssertTaskItem CreateAssertionTask(PointF location)
        {
            return CreateImageItemDefaults(new AssertTaskItem() { Center = location});
        }

        private LogPointItem CreateLogPointItem(PointF location)
        {
            return CreateImageItemDefaults(new LogPointItem() { Center = location });
        }

        private SuitcaseItem CreateOfflineResource(PointF location)
        {
            return CreateImageItemDefaults(new SuitcaseItem() { Center = location});
        }

        private SplitTaskItem CreateSplitTask(PointF location)
        {
            return CreateImageItemDefaults(new SplitTaskItem() { Center = location });
        }

        private JoinTaskItem CreateJoinTask(PointF location)
        {
            return CreateImageItemDefaults(new JoinTaskItem() { Center = location});
        }

        private TerminateTaskItem CreateTerminationStep(PointF location)
        {
            return CreateImageItemDefaults(new TerminateTaskItem() { Center = location});
        }

        private T CreateImageItemDefaults<T>(T item) where T : ImageItem
        {
            /* Default position for the text to be exactly the same as in the sidebar for
             * the specific task */
            switch (item)
            {
                // These step types get no text label when created. Every other image item gets a
                // default label placed as in the sidebar.
                case TerminateTaskItem _:
                case SplitTaskItem _:
                case JoinTaskItem _:
                    break;

                default:
                    // The label is created before the item is added to the canvas context.
                    ObjectCanvas.CreateTextLabel(item, CreateDefaultTextForTextLabel(item));
                    break;
            }

            ObjectCanvas.AddInContext(item);

            return item;
        }

        /// <summary>
        /// Common code to create annotation items.
        /// </summary>
        private AnnotationItem CreateAnnotationItem(PointF location)
        {
            AnnotationItem item = new AnnotationItem(location);
            // The location is taken as the top-left corner. For example, at (100, 50) with a 40×20
            // size the center becomes (120, 60).
            item.Center = new PointF(location.X + item.Width / 2, location.Y + item.Height / 2);
            ObjectCanvas.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the swimlane at the location, including the items in the swimlane.
        /// </summary>
        private void RemoveSwimLane(PointF location)
        {
            var swimlane = ObjectCanvas.SwimlaneContainer.SwimlaneAtPointOrNull(location);
            if (swimlane == null)
                return;

            // The list is materialized before the swimlane is deleted, so the items are captured
            // while the swimlane still bounds them. The initial step is never deleted with a lane.
            var items = swimlane.BoundedItems
                .Where(i => !(i is InitialStepItem))
                .ToList();

            // The lane is removed first and its items are then deleted as one named change.
            ObjectCanvas.SwimlaneContainer.DeleteSwimlane(swimlane);
            ObjectCanvas.DeleteItems("Delete swimlane items", items);
        }

        private void RemovePhases(PointF location)
        {
            var swimlanePhase = ObjectCanvas.SwimlanePhaseContainer.SwimlanePhaseAtPointOrNull(location);

            if (swimlanePhase == null)
                return;

            // This uses the same capture-then-delete order as for swimlanes, and it also spares
            // the initial step.
            var items = swimlanePhase.BoundedItems
                .Where(i => !(i is InitialStepItem))
                .ToList();

            ObjectCanvas.SwimlanePhaseContainer.DeleteSwimlanePhase(swimlanePhase);
            ObjectCanvas.DeleteItems("Delete swimlane items", items);
        }

        #region Workflow update and test run

        /// <summary>
        /// Update the error list from the server
        /// </summary>
        /// <returns>An asynchronous task</returns>
        public async Task UpdateErrorList()
        {
            await UpdateErrorList(false);
        }

        /// <summary>
        /// Update the error list from the server
        /// </summary>
        /// <returns>An asynchronous task</returns>
        public async Task UpdateErrorList(bool userRequested)
        {
            // Automatic refreshes are skipped unless runtime evaluation is on, but a user request
            // always runs the analysis.
            if (!RuntimeEvaluation && !userRequested) return;

            var warningsAndErrors = await FindProblems();

            PropagateErrorList(warningsAndErrors);
        }

        /// <summary>
        /// Sets up events and triggers based on warnings og errros.
        /// </summary>
        public void PropagateErrorList(IEnumerable<WorkflowProblem> findErrors)
        {
            // The sequence is materialized once, so the lookups below and the event handlers all
            // see the same problems without enumerating again.
            var errors = findErrors.ToArray();

            ShowErrors?.Invoke(this, errors);

            // All highlights are cleared first, so items whose problems are gone lose their
            // colour.
            foreach (var item in ObjectCanvas.Items.OfType<ImageItem>())
                item.ItemBackColor = null;

            foreach (var err in errors.Where(i => i.ImageItemOrNull != null))
            {
                // An item with both blockers and warnings is always shown in the blocker colour.
                // Checking every problem for that item means a later warning cannot paint over an
                // earlier blocker.
                var itemBackColor = err.IsBlocker || errors.Any(e => e.ImageItemOrNull == err.ImageItemOrNull && e.IsBlocker)
                    ? Color.FromArgb(30, Color.DarkRed)
                    : Color.FromArgb(90, Color.Yellow);
                err.ImageItemOrNull.ItemBackColor = itemBackColor;
            }

            ObjectCanvas.Invalidate();

            // The first selected bounded item is sent as the hint item. With none selected, the
            // event still fires with null.
            var hintItem = ObjectCanvas.GetSelectedItemsAndArrows().FirstOrDefault(i => i is BoundedItem) as BoundedItem;
            HintItem?.Invoke(this, new HintItemEventArgs() {HintItem = hintItem});
        }

        /// <summary>
        /// Retrieves all problems found in this graph. Can be warnings or errors.
        /// </summary>
        internal async Task<IEnumerable<WorkflowProblem>> FindProblems(WorkflowItemsProvider itemsProvider = null)
        {
            // Output variables are refreshed before the analysis so that it sees current
            // variables.
            await UpdateOutputVariableCollection();
            // When no provider is passed, a fresh one is created and given the suitcases and the
            // phrasebook. A provider that is passed in is also given them.
            itemsProvider ??= new WorkflowItemsProvider();

            itemsProvider.SupplySuitcase(WorkflowAnalysis.GetSuitcases(this));
            itemsProvider.SupplyPhrasebook(TranslationContainer.Phrasebook);
            return await FindProblemsWithDependencies(itemsProvider);
        }

        internal WorkflowProblemsReport LastProblemsReport { get; private set; }

        /// <summary>
        /// Retrieves all problems found in this graph. Can be warnings or errors.
        /// </summary>
        internal async Task<IEnumerable<WorkflowProblem>> FindProblemsWithDependencies(WorkflowItemsProvider itemsProvider)
        {
            var analysis = WorkflowAnalysis.MakeAnalysis(this, itemsProvider);
            // The report is kept for later reads. It is replaced on each analysis, even when the
            // analysis finds no problems.
            LastProblemsReport = analysis.CreateProblemsReport(AllModuleItems());

            return LastProblemsReport.Problems;
        }

        #endregion

        /// <summary>
        /// Sets (or resets) the swimlane container using the specified swimlanes.
        /// </summary>
        public void SetupSwimlanes(List<Swimlane> swimlanes)
        {
            // The handler is detached from the old container so that the old container can no
            // longer raise config clicks on this control.
            if (ObjectCanvas.SwimlaneContainer != null)
                ObjectCanvas.SwimlaneContainer.ConfigButtonClicked -= this.SwimlaneContainerOnConfigButtonClicked;

            ObjectCanvas.SwimlaneContainer = new SwimlaneContainer(ObjectCanvas, IsComponent);
            ObjectCanvas.SwimlaneContainer.ConfigButtonClicked += this.SwimlaneContainerOnConfigButtonClicked;
            var img = new MultiScaleImage("icon-lane-settings-light", 16);
            ObjectCanvas.SwimlaneContainer.ConfigButtonIcon = img.BaseSizeImage;

            foreach (Swimlane swimlane in swimlanes)
            {
                ObjectCanvas.SwimlaneContainer.AddSwimlane(swimlane);
            }
        }

        #region Workflow item editors

        /// <summary>
        /// Edits an item with a corresponding editor, depending on its type.
        /// </summary>
        /// <param name="item">The item to edit.</param>
        private async Task EditItem(BoundedItem item)
        {
            // The canvas is disabled while an editor is open so that the item cannot change
            // underneath it.
            ObjectCanvas.Enabled = false;

            var textlabel = ObjectCanvas.GetTextLabelOrNull(item);
            // The label text, or an empty string if there is none, identifies the revision of this
            // edit.
            var itemText = textlabel != null ? textlabel.Text : string.Empty;

            // Test if new connectors have been placed here outside the editor
            await ConnectorProvider.GetMissingConnectorsAsync();

            // The revision starts before the editor opens, so everything the editor changes
            // becomes one undo step.
            ObjectCanvas.RevisionManager.StartRevision(
                "Edit Item Configuration",
                new ConfigurationChangeRevisionIdentifier { ItemText = itemText });

            // Item types without a case still open and close a revision and refresh the error
            // list.
            switch (item)
            {
                case MachineTaskItem machineTask:
                    EditMachineTaskItem(machineTask, ConnectorProvider);
                    break;

                case UserTaskItem userTask:
                    await EditUserTaskItemUsingVisualEditor(userTask);
                    break;

                case AssignmentItem assignment:
                    EditAssignmentItem(assignment);
                    break;

                case RestCallItem restCall:
                    EditRestCallItem(restCall);
                    break;

                case AssertTaskItem assertTask:
                    EditAssertTaskItem(assertTask);
                    break;

                case LogPointItem logPoint:
                    EditLogPointItem(logPoint);
                    break;

                case EventItem eventItem:
                    EditEventItem(eventItem);
                    break;

                case InitialStepItem initialStep:
                    await EditInitialStepItem(initialStep);
                    break;

                case TableItem table:
                    EditTableItem(table);
                    break;

                case TerminateTaskItem terminateTask:
                    EditTerminateTaskItem(terminateTask);
                    break;

                case CheckpointItem checkpoint:
                    EditCheckpointItem(checkpoint);
                    break;

                case ScriptTaskItem scriptTask:
                    EditScriptTaskItem(scriptTask);
                    break;

                case SubworkflowItem subworkflow:
                    await OpenSubworkflowEditor(subworkflow);
                    break;

                case IncludedWorkflowItem includedWorkflow:
                    EditIncludedWorkflowItem(includedWorkflow);
                    break;

                case LinkedworkflowItem callWorkflow:
                    OpenLinkedworkflowItem(callWorkflow);
                    break;

                case SuitcaseItem suitcase:
                    EditSuitcaseItem(suitcase);
                    break;

            }

            // Subworkflows are refreshed before the revision closes, so their updated mappings
            // belong to the same undo step.
            UpdateSubworkflows();

            ObjectCanvas.RevisionManager.FinishRevision(true);
            await UpdateErrorList();

            // Call EditSubworkflowItem reenables it
            if (!(item is SubworkflowItem))
                ObjectCanvas.Enabled = true;
        }

        /// <summary>
        /// Updates all Input and Output mapping for all subworkflows in the provided 'items'.
        /// </summary>
        private void AllUpdateSubworkflowVariableMappings(IList<CanvasItem> items)
        {
            foreach (var subworkflow in items.OfType<SubworkflowItem>())
            {
                // A new analysis of this whole workflow is made for each subworkflow, including
                // those reached by recursion.
                var analysis = WorkflowAnalysis.MakeAnalysis(this);
                subworkflow.UpdateInputAndOutput(analysis);

                // If we have items without a canvas, we provide them with an OffscreenCanvasProvider
                if (subworkflow.Configuration.Items.Any(i => i.Canvas == null))
                {
                    // Items loaded without a canvas get an offscreen provider with no swimlanes,
                    // so they can be analysed. This must happen before the recursion below reaches
                    // them.
                    var helper = new OffscreenCanvasProvider(new List<Swimlane>(),
                        subworkflow.Configuration.Items, subworkflow.SwimlaneMode, null);
                    subworkflow.Configuration.Items.ForEach(i => i.SetCanvasProvider(helper));
                }

                // Recurse
                AllUpdateSubworkflowVariableMappings(subworkflow.Configuration.Items);
            }
        }

        private void OpenLinkedworkflowItem(LinkedworkflowItem linkedworkflowItem)
        {
            // Only the first terminate step among the connection targets is used.
            var terminateTask = linkedworkflowItem.Connections.Select(c => c.TargetItem).OfType<TerminateTaskItem>()
                .FirstOrDefault();

            // A missing configuration or an empty identifier means there is nothing to open, and
            // the request is quietly ignored.
            if (terminateTask?.Configuration != null &&
                terminateTask.Configuration.LinkedVersionIdentifier != Guid.Empty)
            {
                TryOpenVersion?.Invoke(this, new OpenObjectEventArgs(terminateTask.Configuration.LinkedVersionIdentifier));
            }
        }

        protected event EventHandler SubworkflowEditorWillOpen;
        protected event EventHandler SubworkflowEditorClosed;
        public event EventHandler ActiveCanvasChanged;

        #endregion
    }
}
