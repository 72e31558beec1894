/*
 * Lets the user remap connectors used by workflow steps onto other connectors. Bind stores the
 * steps and the connector provider, then builds one mapping row per distinct connector id found
 * among the steps' connector configurations. Each row's MappingChanged event refreshes the button
 * state. ApplyMappings requires AllMappingsOk; it first groups the affected steps by source
 * instance name. Then, inside a progress task, it rewrites each step's instance name, type name
 * and connector id to the chosen target, collecting a map of old to new instance names that it
 * returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elberix.Flow.Studio.Common.Extensions;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Forms.ConnectorsMapping;
using ElbeRix.Controls.Forms;

namespace ElbeRix.Flow.Designer.Forms.ConnectorsMapping
{
    public class WorkflowConnectorsMappingForm : ConnectorsMappingForm
    {
        /// <summary>
        /// Use connectors that the user want to map to another connector
        /// </summary>
        protected IEnumerable<ImageItem> StepsThatUseConnectors { get; set; }

        /// <summary>
        /// The connector provider
        /// </summary>
        protected IConnectorProvider ConnectorProvider { get; set; }

        /// <summary>
        /// The workflow editor
        /// </summary>
        protected WorkflowModelControl WorkflowEditor { get; set; }

        public async Task Bind(IEnumerable<ImageItem> stepsThatUseConnectors, IConnectorProvider connectorProvider)
        {
            // Both values must be stored before UpdateMappingsView runs, since it reads them.
            StepsThatUseConnectors = stepsThatUseConnectors;
            ConnectorProvider = connectorProvider;
            try
            {
                // Any exception while building the rows is caught here, so the panel holds only
                // the rows added before it occurred.
                await UpdateMappingsView();
            }
            catch
            {
            }
        }

        public Dictionary<string, string> ApplyMappings()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Throws before any step is touched, so a rejected call leaves the workflow unchanged.
            if (!AllMappingsOk)
            {
                throw new System.InvalidOperationException("All mappings are not in an acceptable state");
            }

            Dictionary<string, IEnumerable<IConnectorStepConfiguration>> stepsByOriginalConnector = new Dictionary<string, IEnumerable<IConnectorStepConfiguration>>();
            foreach (ConnectorMappingControl mappingControl in mappingLayoutPanel.Controls.Cast<ConnectorMappingControl>())
            {
                // Rows without a chosen target get no entry, and their steps are left as they are.
                if(mappingControl.SelectedTargetConnector != null)
                {
                    // Add throws if two rows carry the same source instance name. The query is
                    // evaluated here, before any step is renamed.
                    stepsByOriginalConnector.Add(
                        mappingControl.FromConnectorInstanceName,
                        StepsThatUseConnectors
                            .Where(t => t.Tag is IConnectorStepConfiguration)
                            .Select(t => t.Tag as IConnectorStepConfiguration)
                            .Where(c => c.ConnectorInstanceName == mappingControl.FromConnectorInstanceName)
                            .ToList());
                }
            }


            // The progress form takes the active form's icon when there is one.
            var progressForm = new OperationProgressInfoForm() { Icon = System.Windows.Forms.Form.ActiveForm?.Icon };
            progressForm.RunTask(async () =>
            {

                // The maximum counts every step, including those without a connector
                // configuration. Each step in a mapped group adds one as it is visited.
                progressForm.MaximumProgess = StepsThatUseConnectors.Count();

                foreach (var c in mappingLayoutPanel.Controls.Cast<ConnectorMappingControl>())
                {
                    if (c.SelectedTargetConnector != null)
                    {
                        // This lookup always finds an entry, because the same condition decided
                        // which keys were added above.
                        foreach (var step in stepsByOriginalConnector[c.FromConnectorInstanceName])
                        {
                            progressForm.IncreaseProgress(1);

                            // Is already the correct connector?
                            if (step.ConnectorId.HasValue && step.ConnectorId == c.SelectedTargetConnector.ConnectorId)
                            {
                                // Steps already on the target connector id still count toward
                                // progress, but they are neither rewritten nor added to the
                                // result.
                                continue;
                            }

                            // The key is read before the next line overwrites the name. For
                            // example, a step on "CrmOld" mapped to "CrmNew" records CrmOld →
                            // CrmNew.
                            result[step.ConnectorInstanceName] = c.SelectedTargetConnector.Name;
                            step.ConnectorInstanceName = c.SelectedTargetConnector.Name;
                            step.ConnectorTypeName = c.SelectedTargetConnector.Species;
                            step.ConnectorId = c.SelectedTargetConnector.ConnectorId;
                        }
                    }
                }

                // The task yields no value; its effect is the changes made directly on the steps.
                return null;
            }, allowUserCancellation: true);

            return result;
        }

        /// <summary>
        /// Update the view to use correct value,  missing etc
        /// </summary>
        protected virtual async Task UpdateMappingsView()
        {

            // Clearing first keeps a repeated Bind from stacking duplicate rows.
            mappingLayoutPanel.Controls.Clear();

            // Steps whose Tag is not a connector configuration, or which have no ConnectorId, get
            // no row. Entries sharing a ConnectorId collapse into a single row.
            var usedConnectorTypes = StepsThatUseConnectors
                .Select(t => t.Tag)
                .OfType<IConnectorStepConfiguration>()
                .Where(c => c != null && c.ConnectorId != null)
                .Select(c => new { InstanceName = c.ConnectorInstanceName, TypeName = c.ConnectorTypeName, ConnectorId = c.ConnectorId})
                .Distinct(c => c.ConnectorId);

            foreach (var connectorInUse in usedConnectorTypes)
            {
                var dataBoundControl = new ConnectorMappingControl();
                dataBoundControl.Bind(connectorInUse.ConnectorId, connectorInUse.InstanceName, connectorInUse.TypeName, ConnectorProvider);
                mappingLayoutPanel.Controls.Add(dataBoundControl);
                // The flow break puts each mapping row on its own line.
                mappingLayoutPanel.SetFlowBreak(dataBoundControl, true);

                dataBoundControl.MappingChanged += (a, b) =>
                {
                    UpdateButtonEnabledness();
                };
            }

            // Sets the initial button state, including the case where no rows were created.
            UpdateButtonEnabledness();
        }


    }

}
