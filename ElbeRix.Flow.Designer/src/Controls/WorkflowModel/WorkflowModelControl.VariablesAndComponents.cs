/*
 * Handles output variables, canvas traversal, search, viewport placement and asset-backed items
 * for the workflow model control. Output variable editing first resolves the workflow's variable
 * universe and stops if that fails, then stores the chosen names and rebuilds the resolved
 * variable collection from that universe. Canvas traversal combines top-level items with the items
 * exposed by each subworkflow item; used asset IDs, connector mapping and module lookup all build
 * on it. The remaining helpers copy an Asset's version, commit and colour data onto suitcase,
 * module and included-workflow items and their labels, and route context-menu actions to the
 * selected asset.
 */
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Forms.ConnectorsMapping;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    public partial class WorkflowModelControl : UserControl
    {
        public async void EditOutputVariableCollection()
        {
            // Declared outside the try so the value is still usable after the catch block, which
            // always returns.
            IVariableSpace universe;
            try
            {
                universe = await GetVariableUniverseOrThrow();
            }
            catch
            {
                // Any exception from resolving the universe is reported as workflow errors, and no
                // dialog is created.
                MessageBox.Show("There are errors in the workflow that need to be fixed before you can edit the output variables.");

                return;
            }

            OutputVariablesEditorForm dialog = new OutputVariablesEditorForm();
            // The owner is set only when this control sits directly in a FlowCanvasDockable;
            // otherwise the dialog is shown without an owner.
            if (Parent is FlowCanvasDockable dockable)
            {
                dialog.Owner = dockable;
            }
            dialog.SetEditable(this.IsEditable);

            // Ensures a collection object exists before binding, built from the currently stored
            // names.
            if (WorkflowHeader.OutputVariableCollection == null)
            {
                WorkflowHeader.OutputVariableCollection = new SerializableWorkflowVariableCollection(new WorkflowVariableCollection(this.WorkflowHeader.OutputVariableNames));
            }
            // A null name list is bound as an empty sequence.
            dialog.Bind(WorkflowHeader.OutputVariableNames ?? Enumerable.Empty<string>(), true, universe);

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only on OK are the names replaced, the collection rebuilt from the universe
                // resolved before the dialog opened, and the workflow marked dirty; cancelling
                // changes nothing.
                this.WorkflowHeader.OutputVariableNames = dialog.SelectedVariables.ToList();
                UpdateOutputVariableCollection(universe);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Resolves the universe itself; on failure the previous output variable collection is left
        /// unchanged rather than cleared.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateOutputVariableCollection()
        {
            try
            {
                UpdateOutputVariableCollection(await this.GetVariableUniverseOrThrow());
            }
            catch
            {
                // Ignore error if there's a problem with the variable universe.
                // It just means that we won't update the WorkflowVariableCollection
                return;
            }
        }

        private void UpdateOutputVariableCollection(IVariableSpace universe)
        {
            // Each stored name is looked up in the universe, and names that do not resolve are
            // dropped silently; for names ["a","b"] where only "a" exists, the collection holds
            // one variable, and a null name list gives an empty collection.
            this.WorkflowHeader.OutputVariableCollection = new SerializableWorkflowVariableCollection(new WorkflowVariableCollection(this.WorkflowHeader.OutputVariableNames?.Select(universe.GetVariableOrNull).Where(v => v != null) ?? Enumerable.Empty<WorkflowVariable>()));
        }

        public IEnumerable<CanvasItem> AllCanvasItems
        {
            get
            {
                // Lazily yields the top-level items, subworkflow items included, followed by
                // whatever each subworkflow item reports in its own AllCanvasItems; the sequence
                // is rebuilt on every enumeration.
                return this.ObjectCanvas.Items.Concat(this.ObjectCanvas.Items.OfType<SubworkflowItem>().SelectMany(i => i.AllCanvasItems));
            }
        }

        public bool RuntimeEvaluation { get; internal set; }

        public bool IsSourceCodeEditorOpen { get; private set; }

        public async void DoConnectorMapping()
        {
            // Connector mappings can only change in edit mode.
            if (!IsEditable)
            {
                MessageBox.Show("The workflow must be in edit mode to change connectors.");
                return;
            }

            // The form receives every image item, nested ones included, whose Tag is a connector
            // step configuration; the using block disposes the form whether or not it is
            // confirmed.
            using (WorkflowConnectorsMappingForm dialog = await ConnectorsMappingFormFactory.GetWorkflowConnectorsMappingForm(this.AllCanvasItems.OfType<ImageItem>().Where(i => i.Tag is IConnectorStepConfiguration).ToList(), this.ConnectorProvider))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // After confirmation the mappings are applied, the workflow is marked dirty and
                // the error list is refreshed, in that order.
                dialog.ApplyMappings();
                this.IsDirty = true;
                await this.UpdateErrorList();
            }
        }

        private void objectCanvas_OpenVersion(object sender, Guid e)
        {
            // Forwards the version ID raised by the canvas to TryOpenVersion subscribers; nothing
            // happens if there are none.
            this.TryOpenVersion?.Invoke(this, new OpenObjectEventArgs(e));
        }

        /// <summary>
        /// Returns an empty string for null, the canvas text for a top-level item, otherwise the
        /// first non-empty label text found inside the subworkflows, and an empty string if none
        /// matches.
        /// </summary>
        public string GetItemText(CanvasItem canvasItemOrNull)
        {
            if (canvasItemOrNull == null)
            {
                return string.Empty;
            }
            if (this.ObjectCanvas.Items.Contains(canvasItemOrNull))
            {
                return this.ObjectCanvas.GetText(canvasItemOrNull);
            }
            // Only subworkflows among BoundedItems are searched, in their enumeration order.
            foreach (SubworkflowItem subw in this.ObjectCanvas.Items.BoundedItems.OfType<SubworkflowItem>())
            {
                string subwResult = this.GetItemTextFromSubworkflowsOrNull(canvasItemOrNull, subw);
                if (!string.IsNullOrEmpty(subwResult))
                {
                    return subwResult;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Depth-first search: a label whose ParentItem is the target, at this level, wins before
        /// any nested subworkflow is examined.
        /// </summary>
        private string GetItemTextFromSubworkflowsOrNull(CanvasItem canvasItem, SubworkflowItem subworkflowItem)
        {
            // A subworkflow without configuration or items has nothing to search.
            if (subworkflowItem.Configuration?.Items == null)
            {
                return null;
            }

            TextLabelItem txt = subworkflowItem.Configuration.Items.OfType<TextLabelItem>().FirstOrDefault(l => l.ParentItem == canvasItem);
            if (txt != null)
            {
                // Returned even when empty; callers treat an empty result as not found and
                // continue with the next subworkflow.
                return txt.Text;
            }

            foreach (SubworkflowItem subw in subworkflowItem.Configuration.Items.OfType<SubworkflowItem>())
            {
                string subwResult = this.GetItemTextFromSubworkflowsOrNull(canvasItem, subw);
                if (!string.IsNullOrEmpty(subwResult))
                {
                    return subwResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Lazy iterator over top-level items, where one item can yield several results: its own
        /// text match, a machine-task match that needs the connector provider, all results from a
        /// nested subworkflow, a matching exit text and one result per matching rule.
        /// </summary>
        public IEnumerable<WorkflowSearchResult> GetSearchResult(ElbeRix.Framework.Search.SearchCondition searchCondition)
        {
            foreach (CanvasItem item in ObjectCanvas.Items)
            {
                if (item.SearchForText(searchCondition, out var result))
                {
                    yield return new WorkflowSearchResult(result, item);
                }

                if (item is MachineTaskItem machineTask &&
                    machineTask.SearchForText(searchCondition, this.ConnectorProvider, out var matchStatus))
                {
                    yield return new WorkflowSearchResult(matchStatus, item);
                }

                if (item is SubworkflowItem subworkflowItem)
                {
                    // Nested items are reached only through the subworkflow's own search.
                    foreach (var subResult in subworkflowItem.GetSearchResult(searchCondition))
                    {
                        yield return subResult;
                    }
                }

                if (item.Tag is UserStepExitConfiguration exitConfiguration && DesignerWorkflowSearch.TryMatchString(exitConfiguration.Text, searchCondition, out var exitTextMatch))
                {
                    yield return new WorkflowSearchResult(exitTextMatch, item);
                }

                if (item.Tag is FlowRuleCollection ruleCollection)
                {
                    foreach (FlowRule rule in ruleCollection.Rules)
                    {
                        // Each rule is matched in its script-expression form, so two matching
                        // rules in one collection give two results for the same item.
                        if (DesignerWorkflowSearch.TryMatchScript(rule.ToFlowScriptExpression(), searchCondition, out var ruleMatch))
                        {
                            yield return new WorkflowSearchResult(ruleMatch, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Centres the bounding box of all bounded items when it fits the canvas, otherwise anchors
        /// the view on the initial step, for each axis independently.
        /// </summary>
        public void AdjustViewportToStartPosition()
        {
            int objectCanvasHeight = this.ObjectCanvas.Height;
            int objectCanvasWidth = this.ObjectCanvas.Width;

            float minX = this.ObjectCanvas.Items.BoundedItems.Min(i => i.Location.X);
            float minY = this.ObjectCanvas.Items.BoundedItems.Min(i => i.Location.Y);
            float maxX = this.ObjectCanvas.Items.BoundedItems.Max(i => i.Width + i.Location.X);
            float maxY = this.ObjectCanvas.Items.BoundedItems.Max(i => i.Height + i.Location.Y);
            // Needs at least one bounded item and an InitialStepItem; Min, Max and First throw
            // InvalidOperationException otherwise.
            InitialStepItem initialStep = this.ObjectCanvas.Items.BoundedItems.OfType<InitialStepItem>().First();

            if (maxX - minX < objectCanvasWidth)
            {
                // Example: canvas width 800 and items spanning x 100 to 500 give ViewLeft = 100 +
                // (200 - 400) = -100, so the content appears at 200 to 600, centred.
                this.ObjectCanvas.ViewLeft = minX + (((maxX - minX) / 2.0f) - (objectCanvasWidth / 2.0f));
            }
            else
            {
                // Content wider than the canvas starts 100 units to the left of the initial step.
                this.ObjectCanvas.ViewLeft = initialStep.X - 100;
            }
            if (maxY - minY < objectCanvasHeight)
            {
                // Example: canvas height 600 and items spanning y 50 to 250 give ViewTop = 50 -
                // (600 - 200) / 2 = -150, placing the content at 200 to 400.
                this.ObjectCanvas.ViewTop = minY - (((objectCanvasHeight - (maxY - minY)) / 2.0f));
            }
            else
            {
                // For tall content the initial step's top lands (Height + canvas height) / 2 below
                // the view top; a 40-high step on a 600-high canvas sits at 320.
                this.ObjectCanvas.ViewTop = initialStep.Y - (initialStep.Height + objectCanvasHeight) / 2.0f;
            }
        }

        /// <summary>
        /// Enumerates the IDs of all used assets
        /// </summary>
        public IEnumerable<Guid> UsedAssetIds
        {
            get
            {
                // Combines component IDs of configured included workflows, module IDs and suitcase
                // component IDs that have a value; Distinct removes IDs repeated across or within
                // these sources.
                return
                    this.AllIncludedWorkflowItems()
                    .Where(a => a.Configuration != null)
                    .Select(iw => iw.Configuration.ComponentId)
                    .Concat(this.AllModuleItems().Select(m => m.Configuration.Id))
                        .Concat(this.AllCanvasItems.OfType<SuitcaseItem>().Where(x => x.Configuration.ComponentId != null).Select(x => x.Configuration.ComponentId.Value))
                    .Distinct();
            }
        }

        public IOrganizationVariableSource VariableSource { get; protected set; }

        internal IEnumerable<ModuleItem> AllModuleItems()
        {
            // Includes module items nested in subworkflows, since AllCanvasItems covers them.
            return this.AllCanvasItems.OfType<ModuleItem>();
        }

        /// <summary>
        /// All included workflow items, also those that are contained in subworkflows
        /// </summary>
        internal IEnumerable<IncludedWorkflowItem> AllIncludedWorkflowItems()
        {
            // Yields top-level included workflows, then those reported by each subworkflow item's
            // AllCanvasItems.
            return this.ObjectCanvas.Items.OfType<IncludedWorkflowItem>()
                .Concat(this.ObjectCanvas.Items.OfType<SubworkflowItem>().SelectMany(i => i.AllCanvasItems).OfType<IncludedWorkflowItem>())
                ;
        }

        internal async System.Threading.Tasks.Task UpdateComponents()
        {
            return;
        }

        /// <summary>
        /// Points the suitcase at the component and its latest committed version number, then
        /// refreshes the tooltip and output variables from the component.
        /// </summary>
        private void SetSuitcaseAppAndMetadata(Asset component, SuitcaseItem suitcase)
        {
            suitcase.Configuration.ComponentId = component.Id;
            suitcase.Configuration.VersionNumber = component.LatestCommittedVersionNumber;
            suitcase.Configuration.SetTooltipFromComponent(component);
            SetWorkflowVariableCollection(component, suitcase);
        }

        private void SetSuitcaseVersion(Asset component, SuitcaseItem suitcase)
        {
            // Reading Value requires the component to have a committed version ID; a null ID
            // throws InvalidOperationException.
            suitcase.Configuration.VersionIdentifier = component.LatestCommittedVersionId.Value;
            suitcase.Configuration.VersionNumber = component.LatestCommittedVersionNumber;
            suitcase.Configuration.SetTooltipFromComponent(component);
            SetWorkflowVariableCollection(component, suitcase);
        }

        private void SetWorkflowVariableCollection(Asset component, SuitcaseItem suitcase)
        {
            // Here we actually get a Tau, but if it's not a record it means that we have nothing to do with it.
            // We could maybe create some other mapping but currently we don't.
            if (global::Engine.Scripting2.Typing.TauExtensions.ToRecord(global::Engine.Scripting2.Typing.TypeChecker.Check(global::Engine.Scripting2.Parsing.ExpressionParser.Instance.ParseType(component.ResultType)).Type).TryGetValue(out var record))
            {
                // The component's result type is parsed and type-checked; for a record type, each
                // member becomes one variable named by its key, and a non-record type leaves the
                // existing collection untouched.
                WorkflowVariableCollection varcol = new WorkflowVariableCollection();
                foreach (var type in record.Members)
                {
                    varcol.Add(type.Value.ToVariable(type.Key));
                }
                suitcase.Configuration.OutputVariableCollection = new SerializableWorkflowVariableCollection(varcol);
            }
        }

        private void SetModuleItemData(Asset module, ModuleItem item)
        {
            TextLabelItem label = item.TextLabelItem;

            // The "0" fallback keeps versionText non-null, but the appendix is built only from a
            // real version number.
            string versionText = module.LatestCommittedVersionNumber ?? "0";
            string componentText = module.Name;

            item.AssetColor = module.Color;
            // Colour, commit message and timestamp are set even when the item has no label.
            item.CommitMessage = module.LatestCommittedMessage ?? "Not yet committed";
            item.CommitTimestamp = module.LatestCommittedTimeStamp;

            if (label == null)
            {
                return;
            }

            // The label text is assigned only when it differs from the module name.
            if (label.Text != componentText)
            {
                label.Text = componentText;
            }

            if (module.LatestCommittedVersionNumber != null)
            {
                // Version "3" gives the appendix "v3"; uncommitted modules get no appendix.
                label.TextAppendix = "v" + versionText;
            }
            else
            {
                label.TextAppendix = null;
            }
        }

        /// <summary>
        /// Mirrors SetModuleItemData for included workflow items, writing ComponentColor instead of
        /// AssetColor.
        /// </summary>
        private void SetComponentStepLabel(Asset component, IncludedWorkflowItem step)
        {
            TextLabelItem label = step.TextLabelItem;

            string versionText = component.LatestCommittedVersionNumber ?? "0";
            string componentText = component.Name;

            step.CommitMessage = component.LatestCommittedMessage ?? "Not yet committed";
            step.CommitTimestamp = component.LatestCommittedTimeStamp;
            step.ComponentColor = component.Color;

            if (label == null)
            {
                return;
            }

            if (label.Text != componentText)
            {
                label.Text = componentText;
            }

            if (component.LatestCommittedVersionNumber != null)
            {
                label.TextAppendix = "v" + versionText;
            }
            else
            {
                label.TextAppendix = null;
            }
        }

        private void editComponentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenOrViewComponent(ComponentOpened);
        }

        private void viewAssetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenOrViewComponent(ComponentViewed);
        }

        private void OpenOrViewComponent(EventHandler<Asset> handler)
        {
            // Among the selected items, takes the first included workflow or module under the
            // current mouse position.
            var item = this.ObjectCanvas.GetSelectedItems().Where(i => i is IncludedWorkflowItem || i is ModuleItem).FirstOrDefault(ii => ii.HitTest(this.ObjectCanvas.CurrentWorkspaceMousePosition));

            Guid? assetId = null;
            if (item is IncludedWorkflowItem iwi)
            {
                assetId = iwi.Configuration?.ComponentId;
            }
            if (item is ModuleItem modItem)
            {
                assetId = modItem.Configuration.Id;
            }
            // Nothing happens when no such item is under the mouse or the item has no asset ID.
            if (assetId == null)
            {
                return;
            }

            // The asset must still be listed by the component source; otherwise the user is told
            // it is unavailable.
            var asset = this.ComponentSource.GetComponents().FirstOrDefault(c => c.Id == assetId);
            if (asset == null)
            {
                MessageBox.Show("The asset is not available.");
                return;
            }

            // The passed handler decides whether the asset is opened for editing or only viewed.
            handler?.Invoke(this, asset);
        }

        private void createRESTCallItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both REST call handlers pass the same factory, to CreateItem and to CreateMenuItem
            // respectively.
            CreateItem(this.CreateRestCallTask);
        }

        private void restCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateMenuItem(this.CreateRestCallTask);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on explicit disposal, before the
            // base class cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
