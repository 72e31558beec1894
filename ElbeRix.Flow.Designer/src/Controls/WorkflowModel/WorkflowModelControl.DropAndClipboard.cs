/*
 * Handles the canvas's drop, copy and paste of workflow items, loads the modules that module steps
 * use, and supplies default label text, route defaults and arrow adornments. Copy serializes the
 * selection, plus sub-workflows hanging on selected user steps, into a PasteBucket stored under a
 * named clipboard format. Paste reads that bucket back, drops start steps, moves the items to the
 * mouse, gives image items and sub-workflows fresh identifiers, makes labels unique and adds
 * everything inside one revision. Drop follows a similar path for a single item. Module loading
 * turns IsEditable off while it awaits and restores it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BradSmith.Controls;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Connectors;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    public partial class WorkflowModelControl : UserControl
    {
        internal event EventHandler<WorkflowProblem[]> ShowErrors;
        internal event EventHandler<HintItemEventArgs> HintItem;

        /// <summary>
        /// Acts only when the drag carries a PasteBucket, the canvas is in edit mode and no arrow
        /// is half drawn; any other drop is ignored and its effect is left unset.
        /// </summary>
        private async void OnDragDrop(object sender, DragEventArgs e)
        {
            //Paste Item
            if (e.Data.GetDataPresent(typeof(PasteBucket)) && ObjectCanvas.InEditMode && !ObjectCanvas.HasNonCompleteArrow)
            {
                e.Effect = DragDropEffects.Copy;
                var container = ModelSerializer.DeserializeContainer((e.Data.GetData(typeof(PasteBucket)) as PasteBucket).XmlData);
                // Only the first deserialized item is used; anything else in the bucket is
                // dropped. A first item that is not a BoundedItem ends up as null here.
                var item = ModelSerializer.DeserializeItems(container).FirstOrDefault() as BoundedItem;

                if (item == null)
                    throw new Exception("Unexpected data in PasteBucket xml");

                // The check runs before any revision is started, so rejecting the drop leaves
                // nothing to undo.
                if (item is UserTaskItem && this.IsWorkflowType(ServerObjectType.Machine))
                {
                    MessageBox.Show("Machine workflows cannot contain user steps.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //Update Key for image
                var imageItem = item as ImageItem;
                if (imageItem != null)
                {
                    // A fresh key keeps the dropped image from sharing its key with the item it
                    // was copied from, which HasDuplicateItemKeys would report.
                    imageItem.Key = Guid.NewGuid();
                }

                // The mouse position goes from screen to client to workspace coordinates, so the
                // item is centered under the cursor whatever the scroll or zoom.
                item.Center = ObjectCanvas.WorkspacePointAtScreenPoint(ObjectCanvas.PointToClient(Control.MousePosition));
                // The revision opens before the item is added, so the item, its label and any
                // module data form one "Create Item" undo step.
                ObjectCanvas.RevisionManager.StartRevision("Create Item");
                ObjectCanvas.AddInContext(item);

                // Annotations, splits, joins and terminates get no text label. For these, the
                // else branch below closes the revision started above.
                if (!(item is AnnotationItem) && !(item is SplitTaskItem) && !(item is JoinTaskItem) && !(item is TerminateTaskItem))
                {
                    var textLabel = ObjectCanvas.CreateTextLabel(item, CreateDefaultTextForTextLabel(item));

                    IncludedWorkflowItem iw = item as IncludedWorkflowItem;
                    if (iw != null)
                    {
                        // The label is set from the component only when a component with a
                        // matching id is found; otherwise the default text stays.
                        var comp = ComponentSource.GetComponents().FirstOrDefault(c => c.Id == iw.Configuration.ComponentId);
                        if (comp != null)
                            SetComponentStepLabel(comp, iw);
                    }

                    ModuleItem mi = item as ModuleItem;
                    if (mi != null)
                    {
                        try
                        {
                            // Editing stays off while the module loads. The finally block turns it
                            // back on even if the lookup or the load throws.
                            IsEditable = false;
                            var asset = ComponentSource.GetComponents().FirstOrDefault(c => c.Id == mi.Configuration.Id);
                            if (asset != null)
                                SetModuleItemData(asset, mi);

                            await ProgressService.ExecuteWithProgress(EnsureLoaded(mi.Configuration));
                        }
                        finally
                        {
                            IsEditable = true;
                        }
                    }

                    // The revision closes only after the awaited module load, so the loaded data
                    // is part of the same undo step.
                    ObjectCanvas.RevisionManager.FinishRevision(true);

                    // Included workflows keep the component name as their label, so text editing
                    // is not opened for them.
                    if (!(item is IncludedWorkflowItem))
                        ObjectCanvas.StartEditingText(textLabel);
                }
                else
                {
                    // Guarded by IsActive, so the revision is finished only if it is still open.
                    if (ObjectCanvas.RevisionManager.IsActive)
                        ObjectCanvas.RevisionManager.FinishRevision(true);

                    if (item is AnnotationItem)
                        ObjectCanvas.StartEditingText(item as AnnotationItem);
                }
            }
        }

        /// <summary>
        /// Ensures that all modules are fully loaded ahead of time.
        /// </summary>
        public async Task EnsureAllModulesLoaded()
        {
            // IsEditable is a plain boolean, not a counter. The inner finally in LoadAllModules
            // already sets it back to true when loading ends, before this finally runs.
            try
            {
                this.IsEditable = false;
                await this.ProgressService.ExecuteWithProgress(this.LoadAllModules());
            }
            finally
            {
                this.IsEditable = true;
            }
        }

        private async Task LoadAllModules()
        {
            try
            {
                this.IsEditable = false;
                // The query is lazy and is enumerated by the loop below. Modules load one at a
                // time, each awaited before the next starts.
                var mucs = this.AllCanvasItems.OfType<ModuleItem>().Select(m => m.Configuration);

                foreach (var muc in mucs)
                {
                    await this.EnsureLoaded(muc);
                }
            }
            finally
            {
                this.IsEditable = true;
            }
        }

        private async Task EnsureLoaded(ModuleUsageConfiguration muc)
        {
            // A configuration whose id matches no known component is skipped silently.
            var component = this.ComponentSource.GetComponents().FirstOrDefault(a => a.Id == muc.Id);

            if (component == null)
                return;

            // Prefers the latest committed version and falls back to the head version. The same
            // value keys both the loaded check and the Put, so a component already held for that
            // id and version is not loaded again.
            var version = component.LatestCommittedVersionId ?? component.HeadVersionId;

            if (!this.ModuleContainer.IsLoaded(component.Id, version))
            {
                var module = await this.ModuleLoader.LoadModule(component);
                this.ModuleContainer.Put(component.Id, version, component.Name, module);
            }
        }

        /// <summary>
        /// Maps the item's type to a starting label text. Types not listed get "Item Text". An
        /// included workflow uses its component name, or "Component" when the configuration or the
        /// name is null.
        /// </summary>
        private string CreateDefaultTextForTextLabel(BoundedItem item)
        {
            string r;

            if (item is UserTaskItem)
                r = "User Step";
            else if (item is MachineTaskItem)
                r = "Machine Step";
            else if (item is TableItem)
                r = "Table";
            else if (item is CheckpointItem)
                r = "Checkpoint";
            else if (item is ScriptTaskItem)
                r = "Script Step";
            else if (item is AssignmentItem)
                r = "Assignment";
            else if (item is AssertTaskItem)
                r = "Assertion Step";
            else if (item is LogPointItem)
                r = "Log Point";
            else if (item is DecisionTaskItem)
                r = "Decision Step";
            else if (item is SuitcaseItem)
                r = "Local Data Resource";
            else if (item is IncludedWorkflowItem)
            {
                var iw = item as IncludedWorkflowItem;
                r = iw.Configuration?.ComponentName ?? "Component";
            }
            else if (item is RestCallItem)
                r = "HTTP Request";
            else
                r = "Item Text";

            return r;
        }

        /// <summary>
        /// Re-raises BecameDirty with the original sender unchanged.
        /// </summary>
        protected void OnBecameDirty(object sender, EventArgs args)
        {
            this.BecameDirty?.Invoke(sender, args);
        }


        /// <summary>
        /// Re-raises Changed with this control as the sender instead of the canvas.
        /// </summary>
        private void ObjectCanvasOnChanged(object sender, EventArgs eventArgs)
        {
            this.Changed?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Places a 48 by 48 start step at x = 100, halfway down the canvas. Height / 2 is integer
        /// division, so a height of 601 gives a center of (100, 300).
        /// </summary>
        public void AddInitialStep()
        {
            InitialStepItem initialStep = new InitialStepItem
            {
                Size = new SizeF(48, 48),
                Center = new PointF(100, ObjectCanvas.Height / 2),
                Tag = new InitialStepConfiguration()
            };

            // Prevent ObjectCanvas from introducing events into revision history
            ObjectCanvas.IsRevisionAware = false;
            // Revision awareness is off only around this call, so the initial step cannot be
            // undone.
            ObjectCanvas.Add(initialStep, false);
            ObjectCanvas.IsRevisionAware = true;
        }

        public void OnRevisionEventLogChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// While a label is being edited, only its text is selected. Otherwise every bounded item
        /// is selected; arrows are not added by this loop. The list is a snapshot, so the loop does
        /// not enumerate the live collection while selecting.
        /// </summary>
        public static void SelectAll(ObjectCanvas objectCanvas)
        {
            if (objectCanvas.IsEditingText)
                objectCanvas.SelectAllInTextLabel();
            else
            {
                foreach (var item in objectCanvas.Items.OfType<BoundedItem>().ToList())
                    objectCanvas.SelectItem(item, true);
            }
        }


        public static void PasteFromClipBoard(ObjectCanvas objectCanvas)
        {
            // Plain text while editing a label is pasted into the label, not treated as items.
            if (objectCanvas.IsEditingText && Clipboard.ContainsText())
            {
                objectCanvas.PasteToTextLabel(Clipboard.GetText());
            }
            else
            {
                if (Clipboard.ContainsText())
                {
                    var str = Clipboard.GetText();
                    // Text carrying this marker is rewrapped as a PasteBucket with the marker
                    // removed, so it goes through the normal item paste below.
                    if (str.StartsWith("[_COPIED_FROM_CONNECTOR_SERVICE_]"))
                    {
                        System.Windows.Forms.Clipboard.SetData("ElbeRix.WMD.App.PasteBucket", new PasteBucket
                        {
                            XmlData = str.Substring("[_COPIED_FROM_CONNECTOR_SERVICE_]".Length)
                        });
                    }
                }
                
                // Item pasting is skipped while a label is being edited.
                if (Clipboard.ContainsData("ElbeRix.WMD.App.PasteBucket") && !objectCanvas.IsEditingText)
                {
                    var pasteBucket = Clipboard.GetData("ElbeRix.WMD.App.PasteBucket") as PasteBucket;
                    
                    var dataObject = Clipboard.GetDataObject();
                    if(dataObject.GetDataPresent("ElbeRix.WMD.App.PasteBucket"))
                        dataObject.GetData("ElbeRix.WMD.App.PasteBucket", true);

                    // Stops when the bucket is missing or its XML is not a serialized item list.
                    if (pasteBucket == null || !ModelSerializer.IsSerializedItemList(pasteBucket.XmlData)) 
                        return;

                    // Start steps and arrows whose SinkItem is a start step are filtered out, so a
                    // paste never adds another start step or an arrow wired into one.
                    var items = ModelSerializer.DeserializeItems(ModelSerializer.DeserializeContainer(pasteBucket.XmlData))
                        .Where(
                            item =>
                                !(item is InitialStepItem) &&
                                !((item as ArrowItem)?.SinkItem is InitialStepItem)
                        )
                        .ToList()
                        ;

                    if (!items.Any())
                        return;

                    // Picks a reference item: the running choice is replaced only by an item
                    // strictly left of and strictly above it. For items at (10,50), (30,20) and
                    // (5,10), (10,50) is kept over (30,20), then (5,10) replaces it. The result
                    // depends on item order.
                    PointF originalPos = items.Where(i => i is BoundedItem).Cast<BoundedItem>().Aggregate((BoundedItem) null,
                        (BoundedItem target, BoundedItem nextItem) => (target != null) && (nextItem.X >= target.X ||
                                                                                           nextItem.Y >= target.Y)
                            ? target
                            : nextItem).Center;
                    // Every item is shifted by newPos minus the reference center. With a reference
                    // center of (40,60) and the mouse at (200,100), a center of (70,90) moves to
                    // (230,130).
                    PointF newPos = objectCanvas.CurrentWorkspaceMousePosition;
                    objectCanvas.ClearSelection();

                    foreach (var item in items)
                    {
                        if (item is BoundedItem)
                        {
                            (item as BoundedItem).Center =
                                new PointF((item as BoundedItem).Center.X - originalPos.X + newPos.X,
                                    (item as BoundedItem).Center.Y - originalPos.Y + newPos.Y);
                        }
                        else if (item is ArrowItem)
                        {
                            // Each arrow point moves by the same offset, so arrows keep their
                            // shape relative to the moved items.
                            for (int i = 0; i < (item as ArrowItem).Points.Count; ++i)
                            {
                                (item as ArrowItem).Points[i] = new PointF((item as ArrowItem).Points[i].X - originalPos.X + newPos.X, (item as ArrowItem).Points[i].Y - originalPos.Y + newPos.Y);
                            }
                        }
                        else
                            throw new ArgumentException("Unknown type in paste!");
                    }


                    // Update keys for image-items within subworkflows
                    foreach (var imageItem in items.Concat(items.OfType<SubworkflowItem>().SelectMany(i => i.AllCanvasItems)).OfType<ImageItem>())
                    {
                        // Image items inside pasted sub-workflows get fresh keys too, not only the
                        // top-level ones.
                        imageItem.Key = Guid.NewGuid();
                    }

                    // Text labels are not counted, so one step pasted with its label is named
                    // "Paste Item".
                    objectCanvas.RevisionManager.StartRevision(items.Count(Item => !(Item is TextLabelItem)) == 1
                        ? "Paste Item"
                        : "Paste Items");

                    // Each label is renamed against the labels currently on the canvas before it
                    // is added. Labels added earlier in the same paste are therefore also avoided.
                    var nameGenerator = new SequenceNameGenerator();
                    foreach (var item in items)
                    {
                        if (item is TextLabelItem)
                        {
                            (item as TextLabelItem).Text = nameGenerator.CreateNewUniqueLabelText((item as TextLabelItem).Text, objectCanvas.Items.TextLabels.Select(l => l.Text));
                            // A label is disabled when it has no parent or its parent is disabled.
                            item.Disabled = ((item as TextLabelItem).ParentItem == null || (item as TextLabelItem).ParentItem.Disabled);
                        }

                        objectCanvas.Add(item);
                    }

                    // Runs after the items are added and gives each pasted sub-workflow a new
                    // identifier, so it is not linked to its source.
                    CreateUniqueVersionIdentifiersForSubWorkflows(items);

                    // The selection was cleared earlier, so afterwards only the pasted bounded
                    // items are selected.
                    foreach (var item in items.Where(item => item is BoundedItem))
                        objectCanvas.SelectItem(item as BoundedItem, true);

                    objectCanvas.RevisionManager.FinishRevision(true);
                }
            }
        }


        /// <summary>
        /// Returns whether duplicate keys for image-items have been found.
        /// </summary>
        public bool HasDuplicateItemKeys
        {
            get
            {
                var imageItems = this.AllCanvasItems.OfType<ImageItem>();
                // Compares the number of distinct keys with the number of items: keys A, A, B give
                // 2 against 3, so true. The item list is enumerated twice.
                return imageItems.Select(i => i.Key).Distinct().Count() != imageItems.Count();
            }
        }

        /// <summary>
        /// Resets image-item keys for each item.
        /// </summary>
        public void ResetItemKeys()
        {
            foreach (var imageItem in this.AllCanvasItems.OfType<ImageItem>())
                imageItem.Key = Guid.NewGuid();
        }

        /// <summary>
        /// For each pasted sub-workflow, finds the first sub-task instruction on a pasted user step
        /// that carries the sub-workflow's old identifier. That instruction and the sub-workflow
        /// get the same new Guid, so the link between them survives while both differ from the
        /// source. The method then recurses into the sub-workflow's own items.
        /// </summary>
        private static void CreateUniqueVersionIdentifiersForSubWorkflows(List<CanvasItem> items)
        {
            foreach (var subworkflow in items.OfType<SubworkflowItem>())
            {
                var subTaskItem = items.OfType<UserTaskItem>().SelectMany(i => i.Configuration.Instructions)
                    .OfType<ISubTaskItem>()
                    .FirstOrDefault(s => s.VersionIdentifier == subworkflow.Configuration.SubworkflowIdentifier);
                var newVersionIdentifier = Guid.NewGuid();

                if (subTaskItem != null)
                    subTaskItem.VersionIdentifier = newVersionIdentifier;
                subworkflow.Configuration.SubworkflowIdentifier = newVersionIdentifier;
                CreateUniqueVersionIdentifiersForSubWorkflows(subworkflow.Configuration.Items);
            }
        }

        /// <summary>
        /// Adds to the selection every sub-workflow that hangs on a selected user step, with the
        /// arrows that link it to that step, when they are not selected yet.
        /// </summary>
        private static void AddMissingDependentSubWorkflowItems(List<CanvasItem> selectedItems, ObjectCanvas objectCanvas)
        {
            // The canvas list is copied first because selectedItems may grow inside the loop. Only
            // arrows whose TargetItem is the selected user step are added; duplicates are skipped
            // by the Contains checks.
            foreach (var subworkflow in objectCanvas.Items.OfType<SubworkflowItem>().ToList())
            {
                var userStep = subworkflow.GetUserStepItem();
                if (userStep == null || !selectedItems.Contains(userStep))
                    continue;

                if (!selectedItems.Contains(subworkflow))
                    selectedItems.Add(subworkflow);

                foreach (var arrow in subworkflow.Connections.Where(c => c.TargetItem == userStep).Select(c => c.Arrow))
                {
                    if (!selectedItems.Contains(arrow))
                        selectedItems.Add(arrow);
                }
            }
        }

        public static void CopyItemsToClipBoard(ObjectCanvas objectCanvas)
        {
            // When nothing is selected, the clipboard is left untouched.
            var selectedItems = objectCanvas.GetSelectedItemsAndArrows().ToList();
            if (!selectedItems.Any())
                return;

            // Copying a user step therefore carries its sub-workflows and their linking arrows;
            // paste later gives these new identifiers.
            AddMissingDependentSubWorkflowItems(selectedItems, objectCanvas);

            var serializeItems = ModelSerializer.SerializeItems(selectedItems);
            // The format name matches the one PasteFromClipBoard reads.
            Clipboard.SetData("ElbeRix.WMD.App.PasteBucket", new PasteBucket()
            {
                XmlData = serializeItems
            });
        }

        private static void AddMissingSubworkflow(ObjectCanvas canvas, ICollection<CanvasItem> selectedItems, Guid versionIdentifier)
        {
            // Looks up the sub-workflow by its identifier. The method returns when none matches or
            // it is already in the collection. Otherwise it adds the sub-workflow, its label if it
            // has one, and the first association arrow among its connections.
            var subworkflow = canvas.Items.OfType<SubworkflowItem>().FirstOrDefault(x => x.Configuration.SubworkflowIdentifier == versionIdentifier);

            if (subworkflow == null || selectedItems.Contains(subworkflow))
                return;

            selectedItems.Add(subworkflow);
            var label = canvas.GetTextLabelOrNull(subworkflow);
            if (label != null)
            {
                selectedItems.Add(label);
            }
            selectedItems.Add(subworkflow.Connections.Select(c => c.Arrow).OfType<AssociationArrow>().FirstOrDefault());
        }


        IEnumerable<BoundedItemAdornment> SetAdornmentsForBoundedItem(BoundedItem item)
        {
            yield break;
        }

        /// <summary>
        /// Only sequence arrows can get an adornment here: the no-backing adornment when
        /// IsBackableArrow is false. Other arrow types get none.
        /// </summary>
        private IEnumerable<ArrowItemAdornment> SetAdornmentsForArrowItem(ArrowItem item)
        {
            if (item is SequenceArrow)
            {
                if (!IsBackableArrow(item))
                    yield return this._adornmentNoBacking;
            }
        }

        /// <summary>
        /// An arrow is not backable only when it targets a machine step that is configured for
        /// online use and whose IsReversible is explicitly false. A null IsReversible counts as
        /// backable.
        /// </summary>
        private static bool IsBackableArrow(ArrowItem item)
        {
            if (item.TargetItem != null && item.TargetItem is MachineTaskItem)
            {
                var targetItem = item.TargetItem as MachineTaskItem;
                if (targetItem.ConfiguredForOnline &&
                    targetItem.Configuration.IsReversible.HasValue &&
                    !targetItem.Configuration.IsReversible.Value)
                    return false;
            }

            return true;
        }

        private void SetRouteDefaultTextAndConfiguration(ArrowItem connector)
        {
            // Only arrows whose SinkItem is a decision step or a user step get defaults; arrows
            // that already have text are left as they are.
            if (!(connector.SinkItem is DecisionTaskItem) && !(connector.SinkItem is UserTaskItem))
                return;

            ConnectableItem item = connector.SinkItem;

            if (string.IsNullOrEmpty(connector.Text))
            {
                int index;
                // Finds the smallest n such that no outbound arrow of the item is named "Route n".
                // With "Route 1" and "Route 3" taken, the result is "Route 2".
                for (index = 1; item.OutboundConnections.Any(c => c.Arrow.Text == "Route " + index); index++)
                {
                }
                
                connector.Text = "Route " + index;

                if (item is DecisionTaskItem)
                    return;

                // The priority is the smallest value from 1 to 129873 not used by an existing exit
                // configuration. With priorities 1 and 2 taken it is 3. First throws if all values
                // are taken.
                int priority = Enumerable.Range(1, 129873).First(i => !item.OutboundConnections.OfType<ConnectableItem.Connection>().Any(c => c.Arrow.Tag is UserStepExitConfiguration && (c.Arrow.Tag as UserStepExitConfiguration).Priority == i));
                connector.Tag = new UserStepExitConfiguration
                {
                    Priority = priority,
                    Text = new Util.DesignerLocalizedString(Languages.Select(l => l.Code))
                };
            }
        }
    }
}
