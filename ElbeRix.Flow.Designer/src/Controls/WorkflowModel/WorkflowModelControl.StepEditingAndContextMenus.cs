/*
 * Handles editing of script and user steps through modal editor windows, keeps subworkflow
 * satellite items on the canvas in step with a user step's instructions, and drives canvas
 * keyboard navigation and context menus. Each editor gets the variable space from a fresh workflow
 * analysis, binds the step's current data, and writes results back only when the dialog ends with
 * OK, then sets IsDirty. After a user step is confirmed, UpdateDependentItems compares the step's
 * sub-task identifiers with the SubworkflowItems linked to it and calls RemoveSubworkflow or
 * AddSubworkflow for each difference. The context menu handlers enable entries from the clicked
 * item's type, the canvas editability and the arrow being drawn, then show the menu at the click
 * point. The field currentEndStep carries the End key cycling position from one key press to the
 * next.
 */
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Controls.UserStepProperties;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Upgrading;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.VisualEditor;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel {
  public partial class WorkflowModelControl : UserControl {
    #region private support methods

    /// <summary>
    /// The variable space is computed before the form opens, so the editor can offer the variables
    /// visible at this step.
    /// </summary>
    private void EditScriptTaskItem(ScriptTaskItem item) {
      // get the names of all output variables allowed
      IVariableSpace additionalVariables =
        WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);

      ScriptEditorForm editorWindow = new ScriptEditorForm();
      // The owner is set before the using block, which disposes the form on every exit path,
      // including the early return.
      this.SetFormOwner(editorWindow);
      using (editorWindow) {
        // start the undo/redo managing for the scriptform
        PublishNewRealignableFormMesssage(editorWindow,
                                          MessageChangeType.Create);
        editorWindow.SetEditable(this.IsEditable);
        // The window icon is built from the step's own image at 16 pixels.
        editorWindow.Icon = Icon.FromHandle(
          ((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
        editorWindow.Text = item.TextLabelItemText;
        editorWindow.Bind(item.Configuration, additionalVariables, this.Modules, ConnectorProvider);
        // Any result other than OK leaves the item untouched; nothing is written back.
        if (this.GetDialogResultAndUnSub(editorWindow) != DialogResult.OK) {
          return;
        }
        StepConfiguration.ScriptTaskConfiguration config =
          ((CanvasItem)item).Tag as StepConfiguration.ScriptTaskConfiguration;
        // The cached output variables of the current configuration are dropped on every OK, even
        // if the comparison below finds no change; the as cast yields null when Tag holds another
        // type, and then this is skipped.
        if (config != null) {
          config.CachedOutputVariables = null;
        }
        // The configuration is replaced and the document marked dirty only when HasConfigChanged
        // reports a difference, so confirming without edits keeps the document clean.
        if (HasConfigChanged(config, editorWindow.Configuration)) {
          item.Configuration = editorWindow.Configuration;
          IsDirty = true;
        }
      }
    }

    /// <summary>
    /// Uses the identifier of MyTagOrNull when it is set, otherwise falls back to
    /// SuperiorObjectIdentifier.
    /// </summary>
    public Guid RootWorkflowIdentifier {
      get {
        if (MyTagOrNull != null) {
          return MyTagOrNull.Identifier;
        } else {
          return SuperiorObjectIdentifier;
        }
      }
    }

    /// <summary>
    /// Builds a deferred query over outbound connections whose target is an ImageItem, giving the
    /// arrow identity, the target's label and a Lazy bitmap, so the 16 pixel image is made only
    /// when its Value is read; the caller materializes it with ToList.
    /// </summary>
    private IEnumerable<ConnectedStepInfo> GetConnectedSteps(
        ElbeRix.Flow.Designer.Canvas.Items.ConnectableItem item) {
      var results = from conn in item.OutboundConnections
                    where conn.TargetItem is ImageItem
                    select new ConnectedStepInfo(((CanvasItem)conn.Arrow).Identity,
                                                 conn.TargetItem.TextLabelItemText,
                                                 new Lazy<Bitmap>(() => (Bitmap)((ImageItem)conn.TargetItem)
                                                                                   .Image
                                                                                   .GetImageWithSpecifiedSize(16))
                    );
      return results;
    }

    /// <summary>
    /// Opens the visual editor on a deep clone of the step's instruction collection, so nothing the
    /// editor does reaches the step's Tag unless the dialog ends with OK.
    /// </summary>
    private async Task EditUserTaskItemUsingVisualEditor(UserTaskItem item) {
      // get the names of all output variables allowed
      IVariableSpace additionalVariables =
          WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);

      VisualUserStepEditorForm editorWindow = new VisualUserStepEditorForm {
        Text = item.TextLabelItemText
      };
      this.SetFormOwner(editorWindow);
      using (editorWindow) {
        // start the undo/redo managing for the visual editor
        PublishNewRealignableFormMesssage(editorWindow,
                                          MessageChangeType.Create);
        editorWindow.Icon = Icon.FromHandle(
          ((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());

        // Deep clone to protect agains simple list binding
        // sometime can corrupt the original extended properties
        // we must correct the Extended properties as well
        // in case of corrupted item in it before sending it to the editor
        UserInstructionCollection instructions =
          DeepClone.Clone((item as CanvasItem)?.Tag as UserInstructionCollection);
        // The clone is null when the item's Tag is not a UserInstructionCollection; the upgrade is
        // then skipped and null is passed on to Bind.
        if (instructions != null) {
          WorkflowUpgrader.UpgradeOldItems(instructions, additionalVariables, this.Languages);
        }

        await editorWindow.Bind(instructions,
                                UserSettings.Instance.PrimaryLanguageCode,
                                additionalVariables,
                                Languages,
                                new SubworkflowHandler(ObjectCanvas, item),
                                GetConnectedSteps(item).ToList(),
                                this.Modules,
                                this.TranslationContainer
                                );
        editorWindow.SetEditable(IsEditable);
        // Binding is awaited, so the step may have left the canvas meanwhile; in that case the
        // dialog is never shown.
        if (!ObjectCanvas.HasItem(item.Identity)) {
          return;
        }

        DialogResult result = GetDialogResultAndUnSub(editorWindow);
        // Checked again after the modal dialog closes, so edits are stored only on a step that is
        // still on the canvas.
        if (ObjectCanvas.HasItem(item.Identity)) {
          if (result == DialogResult.OK) {
            ((CanvasItem)item).Tag = editorWindow.InstructionCollection;
            // Runs only after the new collection is stored in Tag, and only on OK.
            UpdateDependentItems(item);
            IsDirty = true;
          }
        }
      }
    }

    /// <summary>
    /// Reconciles the subworkflow items attached to a user step with its sub-task instructions.
    /// Example: instructions reference A and B while the canvas holds items for B and C; C is
    /// removed, A is added and B stays. Instruction VersionIdentifier values are matched against
    /// each item's SubworkflowIdentifier.
    /// </summary>
    private void UpdateDependentItems(UserTaskItem item) {
      var currentIdentifiers = item
        .Configuration
        .Instructions
        .OfType<ISubTaskItem>()
        .Select(x => x.VersionIdentifier);

      // Snapshot taken before any removal or addition, so both passes below work on the same fixed
      // list of sink items.
      var currentSubWorkflowItems = item.Connections
        .Select(c => c.Arrow.SinkItem)
        .OfType<SubworkflowItem>()
        .ToList();

      // remove unused subworkflow items
      currentSubWorkflowItems
        .Where(s => !currentIdentifiers.Contains(s.Configuration.SubworkflowIdentifier))
        .ForEach(RemoveSubworkflow);

      // create new subworkflow items
      currentIdentifiers
        .Where(i => currentSubWorkflowItems.All(s => s.Configuration.SubworkflowIdentifier != i))
        .ForEach(i => {
          // Takes the first instruction with this identifier; the label falls back to
          // "Subworkflow" when no instruction is found or its label in the primary language is
          // blank.
          var instruction = item.Configuration.Instructions
            .OfType<ISubTaskItem>()
            .FirstOrDefault(x => x.VersionIdentifier == i);

          var label = string.IsNullOrWhiteSpace(instruction?.GetTextLabel(UserSettings.Instance.PrimaryLanguageCode))
            ? "Subworkflow"
            : instruction.GetTextLabel(UserSettings.Instance.PrimaryLanguageCode);

          AddSubworkflow(item, i, label);
        });
    }

    /// <summary>
    /// Overload for terminate steps; it has no body and changes nothing.
    /// </summary>
    private void UpdateDependentItems(TerminateTaskItem item) {
    }

    /// <summary>
    /// Adds a linked workflow item tied to the terminate step by an association arrow whose sink is
    /// the new item. The arrow starts with two points at the origin. The item is centered only
    /// after the arrow is added, at a spot suggested near the step.
    /// </summary>
    private void AddLinkedWorkflowItem(TerminateTaskItem item, string label) {
      LinkedworkflowItem linkedItem = new LinkedworkflowItem();

      ObjectCanvas.AddInContext(linkedItem);

      AssociationArrow arrow = new AssociationArrow();
      arrow.Points.Add(new Point(0, 0));
      arrow.Points.Add(new Point(0, 0));
      arrow.SinkItem = linkedItem;
      arrow.TargetItem = item;
      ObjectCanvas.Add(arrow, false);

      linkedItem.Center = SubworkflowHandler.SuggestedLocationNearItem(item, true, ObjectCanvas.Items);

      ObjectCanvas.CreateTextLabel(linkedItem, label);

      UpdateDisabledItems();
    }

    /// <summary>
    /// Creates a subworkflow item whose configuration holds the given identifier and one 48 by 48
    /// initial step at x 100 and half the canvas height (a 600 pixel canvas gives y 300). It then
    /// links the item to the step by an association arrow, places it nearby and labels it.
    /// </summary>
    private void AddSubworkflow(ImageItem item, Guid subworkflowIdentifier, string label) {
      SubworkflowItem subworkflowItem = new SubworkflowItem {
        Configuration = new SubworkflowConfiguration {
          SubworkflowIdentifier = subworkflowIdentifier
        }
      };
      subworkflowItem.Configuration.Items.Add(
        new InitialStepItem {
          Size = new SizeF(48f, 48f),
          Center = new PointF(100f, ObjectCanvas.Height / 2f),
          Tag = new InitialStepConfiguration()
        }
      );
      ObjectCanvas.AddInContext(subworkflowItem);

      AssociationArrow arrow = new AssociationArrow();
      arrow.Points.Add(new Point(0, 0));
      arrow.Points.Add(new Point(0, 0));
      arrow.SinkItem = subworkflowItem;
      arrow.TargetItem = item;
      ObjectCanvas.Add(arrow, false);

      // Passes false here where AddLinkedWorkflowItem passes true, so the two kinds of item get
      // their locations suggested in different ways.
      subworkflowItem.Center = SubworkflowHandler.SuggestedLocationNearItem(item, false, ObjectCanvas.Items);

      ObjectCanvas.CreateTextLabel(subworkflowItem, label);

      UpdateDisabledItems();
    }

    /// <summary>
    /// Removes the first association arrow whose sink is the item, then the item's text label if it
    /// has one, then the item itself.
    /// </summary>
    private void RemoveSubworkflow(ConnectableItem item) {
      var arrow = ObjectCanvas.Items.OfType<AssociationArrow>().FirstOrDefault(x => x.SinkItem.Equals(item));
      if (arrow != null) {
        ObjectCanvas.Remove(arrow, false);
      }

      if (item.TextLabelItem != null) {
        ObjectCanvas.Remove(item.TextLabelItem, false);
      }

      ObjectCanvas.Remove(item, false);
    }

    #endregion

    /// <summary>
    /// Selects the initial step and brings it into view on the canvas.
    /// </summary>
    private void objectCanvas_HomeKeyDown(object sender, EventArgs e) {
      InitialStepItem initialStepItem =
        ObjectCanvas.Items.First(i => i is InitialStepItem) as InitialStepItem;
      ObjectCanvas.SelectItem(initialStepItem, false);
      ObjectCanvas.HomeOnInitialStepItem(initialStepItem);
    }

    /// <summary>
    /// Identity of the terminate step last reached with the End key; 0 means the next press starts
    /// from the first one.
    /// </summary>
    int currentEndStep = 0;

    /// <summary>
    /// Cycles through terminate steps in ascending numeric order of their identities. Example with
    /// identities 3, 7 and 12: presses select 3, then 7, then 12; reaching 12, the largest, resets
    /// currentEndStep to 0, so the next press selects 3 again. If the stored value is above every
    /// identity, the first step is used.
    /// </summary>
    private void ObjectCanvas_EndKeyDown(object sender, EventArgs e) {
      var items = ObjectCanvas?.Items.OfType<TerminateTaskItem>().OrderBy(x => int.Parse(x.Identity));
      if (items != null) {


        if (items.Any()) {
          var lastEntry = items.OfType<TerminateTaskItem>().Max(x => int.Parse(x.Identity));
          TerminateTaskItem nextItem = new TerminateTaskItem();
          if (currentEndStep < 1) {
            nextItem = items.First();
          }
          else {
            nextItem = items.FirstOrDefault(x => int.Parse(x.Identity) > currentEndStep) ?? items.First();
          }
          if (lastEntry.ToString() == nextItem.Identity) {
            currentEndStep = 0;
          }
          else {
            currentEndStep = int.Parse(nextItem.Identity);
          }
          ObjectCanvas.SelectItem(nextItem, false);
          ObjectCanvas.CenterOnItem(nextItem);
        }
      }
    }

    /// <summary>
    /// Produces menu texts such as View "Orders" (v4) from the asset's name and latest committed
    /// version number.
    /// </summary>
    private void SetAssetMenuItemsText(Asset asset) {
      viewAssetToolStripMenuItem.Text
        = $"View \"{asset.Name}\" (v{asset.LatestCommittedVersionNumber})";
      editComponentToolStripMenuItem.Text
        = $"Edit \"{asset.Name}\"";
    }

    /// <summary>
    /// Configures and shows the context menu for a right clicked item: image items get the
    /// connectable item menu, arrows get the arrow menu, and any other item gets no menu.
    /// </summary>
    private void objectCanvas_ItemContextMenu(object sender, ObjectCanvas.ItemContextMenuEventArgs e) {
      removeArrowToolStripMenuItem.Enabled = ObjectCanvas.IsEditable;
      stateMenuItem.Enabled = e.Item is ImageItem && ObjectCanvas.IsEditable;
      // Editing is offered only for image items other than initial steps and modules, and only
      // while the canvas is in edit mode and editable; decision steps are excluded further down.
      editConfigurationToolStripMenuItem.Enabled = e.Item is ImageItem &&
                                                   !(e.Item is InitialStepItem) &&
                                                   !(e.Item is ModuleItem) &&
                                                   ObjectCanvas.InEditMode &&
                                                   ObjectCanvas.IsEditable;

      // The asset entries are shown only when the component source has a component whose Id
      // matches the included workflow or module; a missing included workflow configuration gives a
      // null id, which matches no component.
      if (e.Item is IncludedWorkflowItem iw &&
          ComponentSource.GetComponents().Any(c => c.Id == iw.Configuration?.ComponentId)) {
        var comp = ComponentSource.GetComponents().First(c => c.Id == iw.Configuration.ComponentId);
        viewAssetToolStripMenuItem.Visible
          = editComponentToolStripMenuItem.Visible
          = true;
        SetAssetMenuItemsText(comp);
      } else if (e.Item is ModuleItem mi &&
                 ComponentSource.GetComponents().Any(c => c.Id == mi.Configuration.Id)) {
        var comp = ComponentSource.GetComponents().First(c => c.Id == mi.Configuration.Id);
        viewAssetToolStripMenuItem.Visible
          = editComponentToolStripMenuItem.Visible
          = true;
        SetAssetMenuItemsText(comp);
      } else {
        viewAssetToolStripMenuItem.Visible = editComponentToolStripMenuItem.Visible = false;
      }

      if (e.Item is ImageItem) {
        if (e.Item is DecisionTaskItem) {
          editConfigurationToolStripMenuItem.Enabled = false;
        }
        // The item menu is unmerged before being merged again below, so repeated right clicks do
        // not add its entries to the connectable menu more than once.
        ToolStripManager.RevertMerge(connectableItemContextMenu, itemContextMenu);
        var imgItem = e.Item as ImageItem;
        addSequenceArrowToolStripMenuItem.Enabled = imgItem.CanAddOutgoingConnection<SequenceArrow>() &&
                                                    ObjectCanvas.IsEditable;
        addDataArrowToolStripMenuItem.Enabled = imgItem.CanAddOutgoingConnection<DataArrow>() &&
                                                ObjectCanvas.IsEditable;
        addBezierSequenceArrowToolStripMenuItem.Enabled = imgItem.CanAddOutgoingConnection<SequenceArrow>() &&
                                                          ObjectCanvas.IsEditable;
        deleteItemToolStripMenuItem.Enabled = !(imgItem is InitialStepItem) &&
                                              ObjectCanvas.IsEditable;
        // The breakpoint entry appears only while breakpoints are visible; its text follows
        // whether the item already has one, and for included workflow items it is disabled with an
        // explanatory tooltip.
        if (BreakpointsService.AreBreakpointsVisible()) {
          if (BreakpointsService.ContainsBreakpoint(imgItem)) {
            toggleBreakpointToolStripMenuItem.Text = "Remove breakpoint (F9)";
          } else {
            toggleBreakpointToolStripMenuItem.Text = "Add breakpoint (F9)";
          }

          toggleBreakpointToolStripMenuItem.Visible = true;
          var includedItem = e.Item is IncludedWorkflowItem;
          string toolTip = includedItem ? "You can not add breakpoint on included workflow item, add it inside included workflow" : string.Empty;
          toggleBreakpointToolStripMenuItem.Enabled = !includedItem;
          toggleBreakpointToolStripMenuItem.ToolTipText = toolTip;
        } else {
          toggleBreakpointToolStripMenuItem.Visible = false;
        }
        ToolStripManager.Merge(itemContextMenu, connectableItemContextMenu);
        connectableItemContextMenu.Show(ObjectCanvas.PointToScreen(e.Location));
      } else if (e.Item is Canvas.Items.ArrowItem) {
        var item = e.Item as Canvas.Items.ArrowItem;
        removePointToolStripMenuItem.Enabled = item.CanRemoveActivePoint;
        // This check uses the control's IsEditable, not the canvas's.
        removeArrowToolStripMenuItem.Enabled = item.CanBeRemoved &&
                                               IsEditable;
        if (e.Item is BezierSequenceArrow) {
          addPointToolStripMenuItem.Text = "Add control point";
        } else {
          addPointToolStripMenuItem.Text = "Add point";
        }
        addPointToolStripMenuItem.Enabled = item.CanAddPoint;
        arrowItemContextMenu.Show(ObjectCanvas.PointToScreen(e.Location));
      }
    }

    /// <summary>
    /// EventState None is a plain right click on the canvas and enables every create entry;
    /// AddArrow means an arrow is being connected, and then only step types the arrow can connect
    /// to are enabled. Any other state disables the create entries.
    /// </summary>
    private void objectCanvas_CanvasContextMenu(object sender, ObjectCanvas.CanvasContextMenuEventArgs e) {
      bool showCreateItems =
        e.EventState == ObjectCanvas.StatefulEventArgs.EventStates.None;
      bool showCreateItemsForConnection =
        e.EventState == ObjectCanvas.StatefulEventArgs.EventStates.AddArrow;

      createMachineTaskMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<MachineTaskItem>());

      // User steps, checkpoints and event steps are never offered in a subworkflow editor.
      createUserTaskToolStripMenuItem.Enabled =
        !IsWorkflowType(ServerObjectType.SubWorkflow) &&
        (showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<UserTaskItem>()));


      createDecisionTaskToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<DecisionTaskItem>());

      createAssertionTaskToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<AssertTaskItem>());

      createAssignmentItemToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<AssignmentItem>());

      createAnnotationItemToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<AnnotationItem>());

      createTerminateItemToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<TerminateTaskItem>());

      createSplitStepToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<SplitTaskItem>());

      createJoinStepToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<JoinTaskItem>());

      createScriptStepToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<ScriptTaskItem>());

      createIncludedWorkflowItemToolStripMenuItem.Enabled =
          showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<IncludedWorkflowItem>());

      createCheckpointToolStripMenuItem.Enabled =
        !IsWorkflowType(ServerObjectType.SubWorkflow) &&
        (showCreateItems || (showCreateItemsForConnection &&
          e.Arrow.CanConnectToType<CheckpointItem>()));

      // Event steps are offered only on a plain right click, never while connecting an arrow.
      createEventStepToolStripMenuItem.Enabled =
        !IsWorkflowType(ServerObjectType.SubWorkflow) & showCreateItems;

      // The debug entry shows only when Control is the sole modifier key held.
      showDebugInformationToolStripMenuItem.Visible = ModifierKeys == Keys.Control;

      canvasContextMenu.Show(ObjectCanvas.PointToScreen(e.Location));
      e.CanPaste = true;
    }

    /// <summary>
    /// SubWorkflow is answered by IsSubworkflowEditor; every other type is compared with the type
    /// in the workflow header.
    /// </summary>
    protected bool IsWorkflowType(ServerObjectType type) {
      return type == ServerObjectType.SubWorkflow ? IsSubworkflowEditor : WorkflowHeader.Properties.Type == type;
    }

    /// <summary>
    /// Relays the canvas dirty event to subscribers of this control.
    /// </summary>
    private void objectCanvas_BecameDirty(object sender, EventArgs e) {
      BecameDirty?.Invoke(this, e);
    }

    /// <summary>
    /// Double clicking an item opens the same editing flow as EditItem, awaited within this event
    /// handler.
    /// </summary>
    private async void objectCanvas_ItemDoubleClicked(object sender, ObjectCanvas.ItemDoubleClickedEventArgs e) {
      await EditItem(e.Item);
    }
  }
}
