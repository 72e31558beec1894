/*
 * Edits the inner workflow of one sub-workflow item as a control stacked inside a parent workflow
 * editor. The constructor ties it to the parent: it shares runtime evaluation, languages and
 * modules with it and forwards component events to it. It also swaps docking and visibility with
 * the parent canvas when the editor opens or closes. OpenEditor must run first, because it records
 * the item's identifier, copies the parent's sources and loads the item's steps onto this canvas.
 * After that, each Changed event writes the canvas items and output variables back into the
 * parent's item and the matching sub-task, then marks the parent dirty.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    internal class SubWorkflowModelControl : WorkflowModelControl
    {
        /// <summary>
        /// Links this editor to its item on the parent canvas and to the sub-task instruction whose
        /// VersionIdentifier equals it; it keeps Guid.Empty until OpenEditor sets it.
        /// </summary>
        public Guid SubworkflowIdentifier { get; private set; }
        private WorkflowModelControl ParentModelControl { get; }

        internal SubWorkflowModelControl(
            bool isMachineWorkflow,
            DockPanel mainDockPanel,
            IMessageHandler<IRealignableForm> realignableFormMessageHandler,
            WorkflowModelControl parent)
            : base(isMachineWorkflow, true, mainDockPanel, realignableFormMessageHandler)
        {
            ParentModelControl = parent;
            RuntimeEvaluation = ParentModelControl.RuntimeEvaluation;
            // Lets the parent canvas ask whether this control's canvas is currently showing its
            // own overlay.
            ParentModelControl.ObjectCanvas.IsOverlayChildCoveredFunc = () => ObjectCanvas.ShowOverlay;

            Changed += SubworkflowControlOnChanged;
            ComponentOpened += (_, c) => { ParentModelControl.InvokeComponentOpened(c); };
            ComponentViewed += (_, c) => { ParentModelControl.InvokeComponentViewed(c); };
            // Each control gets a fresh version id and id, but takes its Properties value from the
            // parent's header.
            WorkflowHeader = new WorkflowHeader
            {
                VersionId = Guid.NewGuid(),
                Id = Guid.NewGuid().ToString(),
                Properties = ParentModelControl.WorkflowHeader.Properties
            };
            // While editing, the parent canvas is undocked and hidden so that this control fills
            // the space.
            SubworkflowEditorWillOpen += (sender, args) =>
            {
                ParentModelControl.ObjectCanvas.Dock = DockStyle.None;
                ParentModelControl.ObjectCanvas.Visible = false;
                Dock = DockStyle.Fill;
            };
            // Closing restores the layout the constructor sets below: this control docked at the
            // bottom, the parent canvas filling and visible again.
            SubworkflowEditorClosed += (sender, args) =>
            {
                Dock = DockStyle.Bottom;
                ParentModelControl.ObjectCanvas.Dock = DockStyle.Fill;
                ParentModelControl.ObjectCanvas.Visible = true;
            };
            Dock = DockStyle.Bottom;
            // For example, a parent 900 pixels tall gives this control 700.
            Height = ParentModelControl.Height - 200;
            Languages = ParentModelControl.Languages;

            ObjectCanvas.EnableCloseButton = true;
            ObjectCanvas.CloseButtonClicked += ObjectCanvasOnCloseButtonClicked;
        }

        public override IEnvironment<IModule<Symbol>> Modules => ParentModelControl.Modules;

        public void OpenEditor(SubworkflowItem subworkflowItem)
        {
            ParentModelControl.ObjectCanvas.ShowOverlay = true;
            // Scrolls the parent view by half its height minus 1.5 item heights; with an 800-high
            // canvas and a 40-high item, ViewTop drops by 400 - 60 = 340.
            ParentModelControl.ObjectCanvas.ViewTop -=
                ParentModelControl.ObjectCanvas.Height / 2f - subworkflowItem.Height * 1.5f;
            Tag = subworkflowItem.Configuration.SubworkflowIdentifier;
            SubworkflowIdentifier = subworkflowItem.Configuration.SubworkflowIdentifier;
            // Keeps the current value when the parent's Tag is not a WorkflowEditorTag.
            SuperiorObjectIdentifier = (ParentModelControl.Tag as WorkflowEditorTag)?.Identifier ?? SuperiorObjectIdentifier;
            ObjectCanvas.IsEditable = ParentModelControl.ObjectCanvas.IsEditable;
            ConnectorProvider = ParentModelControl.ConnectorProvider;
            ComponentSource = ParentModelControl.ComponentSource;
            VariableSource = ParentModelControl.VariableSource;
            ModuleLoader = ParentModelControl.ModuleLoader;
            ModuleContainer = ParentModelControl.ModuleContainer;

            var userTaskItem = subworkflowItem.GetUserStepItem();
            var subTaskItem = subworkflowItem.GetSubTaskItem(userTaskItem);
            WorkflowHeader.OutputVariableCollection = subTaskItem.OutputVariableCollection;
            WorkflowHeader.OutputVariableNames = subTaskItem.WorkflowOutputVariables;

            // An item outside any lane (as in a nested sub-process) takes the parent canvas's mode.
            ObjectCanvas.ParentSwimlaneMode = subworkflowItem.ParentSwimlane?.SwimlaneMode ??
                                              ParentModelControl.ObjectCanvas.ParentSwimlaneMode ??
                                              (IsWorkflowType(ServerObjectType.ScheduledWorkflow) ? SwimlaneMode.Machine : SwimlaneMode.Online);
            // Blocks interaction with the parent canvas while the sub-workflow is being edited.
            ParentModelControl.ObjectCanvas.Enabled = false;
            var items = subworkflowItem.Configuration.Items;
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Rebinds each stored item to this control's canvas before the items are added
                    // to it.
                    item.SetCanvasProvider(new DefaultCanvasProvider(ObjectCanvas));
                }
            }

            // Clearing and loading run with revision tracking off and makeDirty false, so loading
            // the existing items is not recorded as a revision; tracking resumes after the
            // analysis below.
            ObjectCanvas.IsRevisionAware = false;
            ObjectCanvas.Clear();
            if (items == null || !items.Any())
            {
                // An item with a missing or empty item list starts its sub-workflow with an
                // initial step.
                AddInitialStep();
            }
            else
            {
                ObjectCanvas.Add(items, makeDirty: false);
            }

            // Refreshes the item's inputs and outputs from an analysis of the whole parent
            // workflow.
            subworkflowItem.UpdateInputAndOutput(WorkflowAnalysis.MakeAnalysis(ParentModelControl));
            ObjectCanvas.IsRevisionAware = true;
            AdjustViewportToStartPosition();
            // Centers the parent view on the item only when this control is already among the
            // parent's controls.
            if (ParentModelControl.Controls.Contains(this))
            {
                ParentModelControl.ObjectCanvas.CenterOnItem(subworkflowItem);
            }
        }

        /// <summary>
        /// Finds the parent's item by SubworkflowIdentifier and throws ProgrammerSanityException
        /// when no item matches.
        /// </summary>
        private void SubworkflowControlOnChanged(object sender, EventArgs eventArgs)
        {
            // Snapshot of this canvas's items, which replaces the item list stored in the parent
            // item's configuration.
            var items = ObjectCanvas.Items.ToList();
            var subworkflowItem = ParentModelControl.ObjectCanvas.Items
                .OfType<SubworkflowItem>().FirstOrDefault(x => x.Configuration.SubworkflowIdentifier == SubworkflowIdentifier);
            if (subworkflowItem == null)
            {
                throw new ProgrammerSanityException("How can a subworkflow change when its item is missing?");
            }

            subworkflowItem.Configuration.Items = items;
            // Searches the instructions of every user task on the parent canvas for the sub-task
            // whose VersionIdentifier equals the identifier; if none is found, only the output
            // sync is skipped.
            var subTaskItem = ParentModelControl.ObjectCanvas.Items.OfType<UserTaskItem>()
                .Where(u => u.Configuration?.Instructions != null)
                .SelectMany(u => u.Configuration.Instructions.OfType<ISubTaskItem>()).FirstOrDefault(i => i.VersionIdentifier == subworkflowItem.Configuration.SubworkflowIdentifier);
            if (subTaskItem != null)
            {
                subTaskItem.OutputVariableCollection = WorkflowHeader.OutputVariableCollection;
                subTaskItem.WorkflowOutputVariables = WorkflowHeader.OutputVariableNames;
            }

            // The parent is marked dirty on every change, because the edited items now sit in its
            // item's configuration.
            ParentModelControl.IsDirty = true;
        }

        private void ObjectCanvasOnCloseButtonClicked(object sender, EventArgs eventArgs)
        {
            ParentModelControl.CloseSubworkflowEditor(false);
        }
    }
}
