using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Picks output variables by name from the variables in scope. Names chosen before that are
    /// no longer in scope stay listed and chosen, so nothing is dropped unseen.
    /// </summary>
    public class OutputVariablesEditorForm : ConfigurationGridForm
    {
        private readonly CheckedListBox variablesList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Sorted = true };

        public OutputVariablesEditorForm()
        {
            Controls.Remove(propertyGrid);
            Controls.Add(variablesList);
            variablesList.BringToFront();
            Text = "Output variables";
        }

        public IEnumerable<string> SelectedVariables => variablesList.CheckedItems.Cast<string>();

        public void Bind(IEnumerable<string> selectedNames, bool isWorkflowOutput, IVariableSpace variableSpace)
        {
            Text = isWorkflowOutput ? "Workflow output variables" : "Output variables";
            var selected = new HashSet<string>(selectedNames);
            variablesList.Items.Clear();
            foreach (var name in variableSpace.Select(v => v.Name).Concat(selected).Distinct())
            {
                variablesList.Items.Add(name, selected.Contains(name));
            }
        }

        public override void SetEditable(bool isEditable)
        {
            variablesList.Enabled = isEditable;
            okButton.Enabled = isEditable;
        }
    }
}
