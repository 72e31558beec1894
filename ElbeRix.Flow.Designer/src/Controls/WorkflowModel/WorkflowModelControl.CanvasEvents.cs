/*
 * Handles the canvas events of the workflow model control. Double-clicks on arrow attachments open
 * modal editors for route rules, user step exits or swimlane crossings, and write the result back
 * into the arrow's Tag or swimlane switch configuration. Those edits are wrapped in revisions on
 * the canvas RevisionManager, set IsDirty and refresh the error list asynchronously. Drag, connect
 * and segment move events are answered by setting flags on the event args, based on each item's
 * CanAddIncomingConnection and CanAddOutgoingConnection checks. Delete, add, undo, redo and escape
 * events recompute disabled items and crossing markers, and the context menu handlers enable
 * entries and create new steps.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Localization;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    public partial class WorkflowModelControl : UserControl
    {
        #region ObjectCanvas event handlers

        private void objectCanvas_ArrowAttachmentDoubleClicked(object sender, ObjectCanvas.ArrowAttachmentDoubleClickedEventArgs e)
        {
            // Dispatches on the exact runtime type of the attachment, not on inheritance. A
            // subclass of NamedRouteAttachment finds no entry, so FirstOrDefault yields a default
            // pair with a null Value, and the null-conditional Invoke does nothing. The dictionary
            // is rebuilt on every double-click.
            new Dictionary<Type, Action<object, ObjectCanvas.ArrowAttachmentDoubleClickedEventArgs>>() {
                { typeof(NamedRouteAttachment), objectCanvas_NamedRouteAttachmentDoubleClicked },
                { typeof(SwimlaneSwitchAttachment), objectCanvas_SwimlaneSwitchAttachmentDoubleClicked }

            }.FirstOrDefault(x => x.Key == e.Attachment.GetType()).Value?.Invoke(sender, e);
        }

        /// <summary>
        /// Picks the editor by the kind of step at the arrow's SinkItem end: decision steps get
        /// rule collections and user steps get exit configurations. Both results are stored in
        /// arrow.Tag. As an async void handler, its awaited work runs after the event has already
        /// returned.
        /// </summary>
        private async void objectCanvas_NamedRouteAttachmentDoubleClicked(object sender, ObjectCanvas.ArrowAttachmentDoubleClickedEventArgs e)
        {
            // The revision opens before any dialog and is finished after the branch, so it is
            // closed whether the dialog was confirmed or cancelled.
            ObjectCanvas.RevisionManager.StartRevision("Edit Route");

            ArrowItem arrow = e.Attachment.Arrow;
            // Builds a fresh analysis of the whole workflow to get the variables in scope at the
            // step. The result is passed to whichever editor is bound.
            IVariableSpace stepScopeVariablespace = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(arrow.SinkItem as ImageItem);
            // Set only when the arrow really changed. It delays the error list refresh until after
            // the revision is closed.
            bool refreshAll = false;

            if (arrow.SinkItem is DecisionTaskItem)
            {
                using (DecisionPathEditorForm editor = new DecisionPathEditorForm())
                {
                    SetFormOwner(editor);
                    editor.SetEditable(IsEditable);
                    editor.Bind(stepScopeVariablespace, Modules, arrow.Text, arrow.Tag as FlowRuleCollection, arrow.TargetItem as ImageItem);

                    // Kept so the editor's result can be compared with it by serialized content.
                    FlowRuleCollection oldConfig = arrow.Tag as FlowRuleCollection;

                    if (editor.ShowDialog() == DialogResult.OK)
                    {
                        // Pressing OK without changing the label or the serialized rules leaves
                        // the arrow, IsDirty and the error list untouched.
                        if (arrow.Text != editor.RouteText || HasFlowRuleCollectionConfigChanged(oldConfig, editor.RuleCollection))
                        {
                            arrow.Text = editor.RouteText;
                            arrow.Tag = editor.RuleCollection;
                            IsDirty = true;
                            refreshAll = true;

                            ObjectCanvas.Invalidate();
                        }
                    }

                    
                }
            }
            else if (arrow.SinkItem is UserTaskItem)
            {
                using (UserStepExitEditorForm exitEditor = new UserStepExitEditorForm())
                {
                    SetFormOwner(exitEditor);
                    exitEditor.SetEditable(IsEditable);
                    // The direct cast throws InvalidCastException if Tag holds another type. A
                    // null Tag passes through as null.
                    exitEditor.Bind((UserStepExitConfiguration)arrow.Tag, stepScopeVariablespace, Modules, TranslationContainer);

                    UserStepExitConfiguration oldConfig = arrow.Tag as UserStepExitConfiguration;

                    // Only the configuration is compared here, because the arrow label is always
                    // derived from it below.
                    if (exitEditor.ShowDialog() == DialogResult.OK && HasUserStepExitConfigChanged(oldConfig, exitEditor.Configuration))
                    {
                        UserStepExitConfiguration config = exitEditor.Configuration;
                        // The label is the configuration text in the user's primary language,
                        // wrapped in typographic quotes. For example, a text of Approve is shown
                        // as “Approve”.
                        arrow.Text = "“" + config.Text.GetDefaultText(UserSettings.Instance.PrimaryLanguageCode) + "”";
                        arrow.Tag = config;
                        IsDirty = true;
                        refreshAll = true;

                        ObjectCanvas.Invalidate();
                    }

                    
                }
            }
            else
            {
                throw new NotImplementedException("Call class Quillby!!!!!");
            }

            // Closes the revision on both branches, including when nothing was changed.
            ObjectCanvas.RevisionManager.FinishRevision(true);

            // The error list is awaited only after a real change. The canvas is then repainted a
            // second time once the refresh completes.
            if (refreshAll)
            {
                await UpdateErrorList();
                ObjectCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Treats the collections as changed when their JSON text differs. Any difference that
        /// shows up in the serialized form counts, and graphs that serialize identically count as
        /// unchanged.
        /// </summary>
        private bool HasFlowRuleCollectionConfigChanged(FlowRuleCollection oldConfig, FlowRuleCollection newConfig)
        {
            var jsonSerializer = new JsonDotNetSerializer();

            string oldSerialized = jsonSerializer.Serialize(oldConfig);
            string newSerialized = jsonSerializer.Serialize(newConfig);

            return (oldSerialized != newSerialized);
        }

        /// <summary>
        /// Uses the same serialized-text comparison as the rule collection check.
        /// </summary>
        private bool HasUserStepExitConfigChanged(UserStepExitConfiguration oldConfig, UserStepExitConfiguration newConfig)
        {
            var jsonSerializer = new JsonDotNetSerializer();

            string oldSerialized = jsonSerializer.Serialize(oldConfig);
            string newSerialized = jsonSerializer.Serialize(newConfig);

            return (oldSerialized != newSerialized);
        }

        /// <summary>
        /// The dialog is owned by the hosting FlowCanvasDockable. That dockable is found either as
        /// the direct Parent or as the grandparent when this control sits inside another
        /// WorkflowModelControl. In any other layout, Owner is left as it was.
        /// </summary>
        private void SetFormOwner(Form form)
        {
            if (Parent is FlowCanvasDockable flowCanvasDockable)
            {
                form.Owner = flowCanvasDockable;
            }
            else if (Parent is WorkflowModelControl workflowModelControl)
            {
                if (workflowModelControl.Parent is FlowCanvasDockable parentDockable)
                    form.Owner = parentDockable;
            }
        }

        /// <summary>
        /// Refreshes the crossing markers on all swimlane section switching arrows.
        /// </summary>
        public void RefreshSwimlaneCrossings()
        {
            // Walks every SequenceArrow on the canvas, so the cost grows with the number of
            // arrows.
            foreach (SequenceArrow item in ObjectCanvas.Items.OfType<SequenceArrow>())
            {
                item.RefreshIntersectionAttachments();
            }
        }

        private async void objectCanvas_SwimlaneSwitchAttachmentDoubleClicked(object sender, ObjectCanvas.ArrowAttachmentDoubleClickedEventArgs e)
        {
            // Only SequenceArrow exposes SwimlaneSwitchConfigOrNull, so other arrow types are
            // ignored.
            if (!(e.Attachment.Arrow is SequenceArrow arrow))
                return;

            // Tells the dialog whether the item at the arrow's TargetItem end lies in a Machine
            // swimlane.
            bool sourceIsHorizontalSwimlane = arrow.TargetItem.SwimlaneMode == SwimlaneMode.Machine;
            ImageItem step = arrow.SinkItem as ImageItem;
            WorkflowAnalysis analysis = WorkflowAnalysis.MakeAnalysis(this);
            IVariableSpace variableSpace = analysis.GetVariableSpace(step);
            // Extends the step's scope with the outputs of its own step configuration, computed
            // with an empty module environment and an empty asset dictionary. A step without a
            // configuration adds an empty collection.
            variableSpace = variableSpace.Chain(step.GetStepConfigurationOrNull()?.GetOutput(step, variableSpace, ConnectorProvider, EmptyEnvironment<IModule<Symbol>>.Instance, EmptyDictionary<Guid, Asset>.Instance) ?? WorkflowVariableCollection.Empty());
            // Removes every global variable name, so the dialog receives only the non-global
            // variables.
            variableSpace = variableSpace.Exclude(analysis.Globals.Select(v => v.Name));
            // Declared outside the using statement so the same reference is still in scope after
            // the block ends.
            SwimlaneCrossingForm dialog = new SwimlaneCrossingForm();
            using (dialog)
            {
                // Only the direct parent is checked here, unlike SetFormOwner, which also looks
                // one level further up.
                if (Parent is FlowCanvasDockable flowCanvasDockable)
                    dialog.Owner = flowCanvasDockable;

                // Announces the dialog before binding; the matching Delete message follows after
                // the error list refresh.
                PublishNewRealignableFormMesssage(dialog, MessageChangeType.Create);

                dialog.SetEditable(IsEditable);
                dialog.Bind(arrow.SwimlaneSwitchConfigOrNull, variableSpace, Modules, TranslationContainer, Languages.Select(l => l.Code), UserSettings.Instance.PrimaryLanguageCode, sourceIsHorizontalSwimlane);

                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // The revision is opened only after OK, so a cancelled dialog leaves no empty
                // entry in the undo history. The early return also skips the error list refresh
                // and the Delete message.
                ObjectCanvas.RevisionManager.StartRevision("Edit Swimlane Crossing");
                // Assigned inside the revision so that an undo restores the previous crossing
                // configuration.
                arrow.SwimlaneSwitchConfigOrNull = dialog.Configuration;
                ObjectCanvas.RevisionManager.FinishRevision(true);
                IsDirty = true;
            }
            await UpdateErrorList();
            // The dialog is already disposed here, because the using block has ended. Only its
            // reference is published, pairing the Create message sent before binding.
            PublishNewRealignableFormMesssage(dialog, MessageChangeType.Delete);
        }

        /// <summary>
        /// Vetoes a delete in three cases: when the canvas is read-only, for the initial step, and
        /// for a subworkflow removed without its user step.
        /// </summary>
        private void objectCanvas_BeforeItemDelete(object sender, ObjectCanvas.BeforeItemDeleteEventArgs e)
        {
            if (!ObjectCanvas.IsEditable)
            {
                e.Cancel = true;
                return;
            }
            if (e.Item is InitialStepItem)
            {
                MessageBox.Show("You cannot delete the initial step.");
                e.Cancel = true;
                return;
            }

            // A subworkflow item may go only in the same batch as the user step returned by
            // GetUserStepItem. Deleting the subworkflow alone is refused, while deleting both
            // together passes.
            if (e.Item is SubworkflowItem subworkflowItem && !e.ItemsToBeRemoved.Contains(((SubworkflowItem)e.Item).GetUserStepItem()))
            {
                MessageBox.Show("Sub workflows can only be removed from user step.");
                e.Cancel = true;
            }
        }

        private void objectCanvas_AfterItemDelete(object sender, ObjectCanvas.BeforeItemDeleteEventArgs e)
        {
            // Recomputes crossing markers on every sequence arrow after the removal.
            RefreshSwimlaneCrossings();
        }

        private void objectCanvas_ArrowCreated(object sender, ObjectCanvas.ArrowChangedEventArgs e)
        {
            // Gives each new arrow the default label and configuration for the step it is attached
            // to.
            SetRouteDefaultTextAndConfiguration(e.Arrow);
        }

        private async void objectCanvas_ArrowModified(object sender, ObjectCanvas.ArrowModifiedEventArgs e)
        {
            UpdateDisabledItems();
            RefreshSwimlaneCrossings();

            // Arrows whose SinkItem is neither a decision step nor a user step carry no label, so
            // the text is cleared. The Tag is left as it is.
            if (e.Arrow.SinkItem is DecisionTaskItem == false && e.Arrow.SinkItem is UserTaskItem == false)
            {
                e.Arrow.Text = string.Empty;
            }
            else if ((string.IsNullOrEmpty(e.Arrow.Text)
                || (e.Arrow.SinkItem is DecisionTaskItem && !(e.Arrow.Tag is FlowRuleCollection))
                || (e.Arrow.SinkItem is UserTaskItem && !(e.Arrow.Tag is UserStepExitConfiguration)))) 
            {
                // Defaults are reapplied when the label is empty or the Tag type does not match
                // the SinkItem step. For example, an arrow moved from a user step to a decision
                // step that still holds a UserStepExitConfiguration gets the defaults again.
                SetRouteDefaultTextAndConfiguration(e.Arrow);
            }

            // Runs again after the label and Tag may have changed.
            RefreshSwimlaneCrossings();

            // The error list is refreshed only when the arrow's TargetItem is an enabled terminate
            // step.
            if (e.Arrow.TargetItem is TerminateTaskItem && !e.Arrow.TargetItem.Disabled)
            {
                await UpdateErrorList();
            }
        }

        /// <summary>
        /// Called before drag acceptance and before items (arrows or connectable items) are connected to a bounded item.
        /// </summary>
        private void objectCanvas_BoundedItemEnter(object sender, ObjectCanvas.BoundedItemEnterEventArgs e)
        {
            // With no drag or connect in progress, moving is always allowed.
            if (e.EventState == ObjectCanvas.StatefulEventArgs.EventStates.None)
                e.CanMove = true;

            if (!(e.Item is ConnectableItem connectableItem))
            {
                return;
            }

            // Reports whether the item can accept one more outgoing connection of any arrow.
            e.CanAddArrow = connectableItem.CanAddOutgoingConnection<ArrowItem>();

            if (e.Arrow is object)
            {
                // Reattaching an arrow end to the item it already uses returns before the checks
                // below, leaving CanConnectArrow as it was. That end is TargetItem when dragging
                // the target, and SinkItem otherwise.
                if ((e.EventState == ObjectCanvas.StatefulEventArgs.EventStates.DragTarget
                    && e.Item == e.Arrow.TargetItem)
                    || e.EventState != ObjectCanvas.StatefulEventArgs.EventStates.DragTarget
                    && e.Item == e.Arrow.SinkItem)
                {
                    // Same item, accept!
                    return;
                }
            }

            // Dragging the target end checks outgoing capacity and returns. DragSink and AddArrow
            // leave the switch and fall through to the incoming check below.
            switch (e.EventState)
            {
                case ObjectCanvas.StatefulEventArgs.EventStates.None:
                    return;
                case ObjectCanvas.StatefulEventArgs.EventStates.DragSink:
                case ObjectCanvas.StatefulEventArgs.EventStates.AddArrow:
                    break;
                case ObjectCanvas.StatefulEventArgs.EventStates.DragTarget:
                    e.CanConnectArrow = connectableItem.CanAddOutgoingConnection<ArrowItem>(e.Arrow);
                    return;
                default:
                    return;
            }

            e.CanConnectArrow = connectableItem.CanAddIncomingConnection<ArrowItem>(e.Arrow);
        }

        private void objectCanvas_BoundedItemLeave(object sender, ObjectCanvas.BoundedItemLeaveEventArgs e)
        {
        }

        private void objectCanvas_ArrowEnter(object sender, ObjectCanvas.ArrowEventArgs e)
        {
            // Remembers the hovered arrow until ArrowLeave clears it. A horizontal segment may
            // move north-south and a vertical one west-east.
            _currentArrow = e.Arrow;
            if (e.Arrow.IsSegmentHorizontal(e.Segment))
            {
                e.CanMoveNS = true;
            }
            if (e.Arrow.IsSegmentVertical(e.Segment))
            {
                e.CanMoveWE = true;
            }
        }

        private void objectCanvas_ArrowLeave(object sender, ObjectCanvas.ArrowEventArgs e)
        {
            _currentArrow = null;
        }

        /// <summary>
        /// Called before a connectable item is accepted as a source or sink in an arrow connection.
        /// </summary>
        private void objectCanvas_ConnectableItemClick(object sender, ObjectCanvas.ConnectableItemClickEventArgs e)
        {
            // Uses the same state-to-check mapping as BoundedItemEnter. A click on either end the
            // arrow already has is accepted without a check.
            if (e.Arrow != null && (e.Item == e.Arrow.SinkItem || e.Item == e.Arrow.TargetItem))
            {
                return;
            }
            switch (e.EventState)
            {
                case ObjectCanvas.StatefulEventArgs.EventStates.DragSink:
                case ObjectCanvas.StatefulEventArgs.EventStates.AddArrow:
                    e.CanConnectArrow = e.Item.CanAddIncomingConnection<ArrowItem>(e.Arrow);
                    return;
                case ObjectCanvas.StatefulEventArgs.EventStates.DragTarget:
                    e.CanConnectArrow = e.Item.CanAddOutgoingConnection<ArrowItem>(e.Arrow);
                    return;
                default:
                    return;
            }
        }

        private void objectCanvas_BeforeArrowSegmentMove(object sender, ObjectCanvas.BeforeArrowSegmentMoveEventArgs e)
        {
            // Horizontal segments move north-south and all others west-east. The move is cancelled
            // only when the active segment is neither horizontal nor vertical.
            e.Direction = e.Arrow.IsSegmentHorizontal(e.Arrow.ActiveSegment)
                ? ObjectCanvas.BeforeArrowSegmentMoveEventArgs.Directions.NorthSouth
                : ObjectCanvas.BeforeArrowSegmentMoveEventArgs.Directions.WestEast;
            e.Cancel = e.Direction != ObjectCanvas.BeforeArrowSegmentMoveEventArgs.Directions.NorthSouth && !(e.Arrow.IsSegmentVertical(e.Arrow.ActiveSegment));
        }

        private void objectCanvas_BeforeUndo(object sender, ObjectCanvas.BeforeUndoEventArgs e)
        {
            // Only configuration change revisions ask for confirmation, with the item text as the
            // message box caption. Choosing Cancel vetoes the undo.
            if (!(e.RevisionIdentifier is ConfigurationChangeRevisionIdentifier))
                return;
            ConfigurationChangeRevisionIdentifier rev = e.RevisionIdentifier as ConfigurationChangeRevisionIdentifier;
            e.Cancel = MessageBox.Show("Undo Item Configuration change?", rev.ItemText, MessageBoxButtons.OKCancel) == DialogResult.Cancel;
        }
        private void objectCanvas_CanvasItemsAdded(object sender, ObjectCanvas.CanvasItemsAddedEventArgs e)
        {
            // Disabled states are recomputed only when at least one connectable item was added.
            if (e.CanvasItems.OfType<ConnectableItem>().Any())
            {
                UpdateDisabledItems();
            }
            // Items whose Tag owns multilanguage strings get entries for every configured language
            // code.
            foreach (var item in e.CanvasItems.Select(item => item.Tag).OfType<IMultilanguageStringOwner>())
            {
                item.InitializeAllMultilanguageStrings(Languages.Select(l => l.Code));
            }
        }

        private void objectCanvas_ChangesRedone(object sender, EventArgs e)
        {
            UpdateDisabledItems();
        }

        private void objectCanvas_CanvasItemRemoved(object sender, ObjectCanvas.CanvasItemRemovedEventArgs e)
        {
            // Removing a user step also removes the subworkflow items referenced by its
            // instructions.
            if (e.CanvasItem is UserTaskItem userTaskItem)
                RemoveConnectedSubworkflows(userTaskItem);

            UpdateDisabledItems();
        }

        public void UpdateSubworkflows()
        {
            // Mappings are updated only while the canvas is editable.
            if (ObjectCanvas.IsEditable)
                AllUpdateSubworkflowVariableMappings(ObjectCanvas.Items);
        }

        private void RemoveConnectedSubworkflows(UserTaskItem userTaskItem)
        {
            if (userTaskItem.Configuration == null)
            {
                return;
            }
            // The query is deferred, so it is re-evaluated for each Contains call in the filter
            // below.
            var convertedSubtasks = userTaskItem.Configuration.Instructions.OfType<ISubTaskItem>()
                .Select(x => x.VersionIdentifier); // Identify via user step - otherwise sub workflows with no name will be forgotten

            // ToArray takes a snapshot first, so RemoveSubworkflow can change ObjectCanvas.Items
            // while the loop runs.
            ObjectCanvas.Items.OfType<SubworkflowItem>()
                                            .Where(x => convertedSubtasks.Contains(x.Configuration.SubworkflowIdentifier))
                                            .ToArray()
                                            .ForEach(RemoveSubworkflow);
        }

        private void objectCanvas_ChangesUndone(object sender, ObjectCanvas.ChangesUndoneEventArgs e)
        {
            UpdateDisabledItems();
        }

        private void objectCanvas_SelectionChanged(object sender, EventArgs e)
        {
            // Picks the first selected bounded item, or null when none is selected, and raises
            // HintItem with it.
            BoundedItem item = ObjectCanvas.GetSelectedItemsAndArrows().FirstOrDefault(i => i is BoundedItem) as BoundedItem;
            HintItem?.Invoke(this, new HintItemEventArgs { HintItem = item });
        }
        private void objectCanvas_EscapePressed(object sender, EventArgs e)
        {
            UpdateDisabledItems();
        }

        private void objectCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key deletes only when the canvas is idle and the model is editable.
            if (e.KeyCode == Keys.Delete && ObjectCanvas.State == StateInformation.States.None && IsEditable)
            {
                DeleteSelectedItems();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F opens the search of the main form, found directly or through the owner of a
            // floating window. It returns true, so the key is consumed even when no MainForm is
            // found.
            if (keyData == (Keys.Control | Keys.F))
            {
                (this.TopLevelControl as MainForm ?? ((this.TopLevelControl as FloatWindow)?.Owner as MainForm))?.WorkflowArea?.ShowSearch();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region ContextMenuStrip event handlers

        private void connectorContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (ToolStripMenuItem item in arrowItemContextMenu.Items.OfType<ToolStripMenuItem>())
            {
                // Arrow menu entries work only in the idle or coordinate-drag states, and only on
                // an editable canvas.
                item.Enabled = ObjectCanvas.State.In(StateInformation.States.None, StateInformation.States.DragCoordinateSystem) && ObjectCanvas.IsEditable;
            }

            addToolStripMenuItem.Enabled = ObjectCanvas.IsEditable && ObjectCanvas.InEditMode;
            // The checkpoint entry is overwritten on every opening. The user task entry uses &=,
            // so an entry disabled elsewhere stays disabled.
            checkpointToolStripMenuItem.Enabled = !IsWorkflowType(ServerObjectType.GeneralSubworkflow);
            // User tasks are not allowed in general subworkflows
            userTaskToolStripMenuItem.Enabled &= !IsWorkflowType(ServerObjectType.GeneralSubworkflow);
        }

        private void AddMachineTaskMenuItem_Click(object sender, EventArgs e)
        {
            // Each add handler passes its step factory to CreateMenuItem, which performs the
            // creation.
            CreateMenuItem(CreateMachineTask);
        }

        private void AddUserTaskMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateUserTask);
        }

        private void AddDecisionTaskMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateDecisionTask);
        }

        private void logPointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateLogPointItem);
        }

        private void scriptStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateScriptTask);
        }
      
        private void assignmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(CreateAssignment);
        }
        #endregion
    }
}
