/*
 * Lists one AssignmentRowEditorControl per assignment and reads the rows back, in order, as a new
 * AssignmentConfiguration. Bind stores the variable space and modules that CreateRow gives to
 * every row, including rows added later with the plus button, so Bind should run first. The list
 * editor's add event is answered with a fresh empty row, and its remove event is cancelled when
 * only one control is left.
 */
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.Assignment;
using ElbeRix.Controls.ListEditor;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits an assignment step: one row (target variable = expression) per assignment, added and
    /// removed with the rows' plus and minus buttons. The last row cannot be removed, and a step
    /// without assignments starts with one empty row.
    /// </summary>
    public class AssignmentEditorForm : ConfigurationGridForm
    {
        private readonly ListEditorControl assignmentListEditor = new ListEditorControl { Dock = DockStyle.Top };
        private IVariableSpace variableSpace;
        private IEnvironment<IModule<Symbol>> modules;

        public AssignmentEditorForm()
        {
            // The inherited grid is not used; the rows take its place.
            Controls.Remove(propertyGrid);
            ClientSize = new System.Drawing.Size(600, 300);
            // The list editor is docked to the top inside an auto-scrolling panel, so it grows
            // with its rows and the panel scrolls once they exceed the form's height.
            var scrollPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            scrollPanel.Controls.Add(assignmentListEditor);
            Controls.Add(scrollPanel);
            scrollPanel.BringToFront();
            // Rows added with the plus button start empty but use the stored variable space and
            // modules.
            assignmentListEditor.AddButtonClick += (s, e) => e.ControlToAdd = CreateRow(null);
            // Cancelling when the list editor holds a single control keeps at least one row to
            // edit.
            assignmentListEditor.RemoveButtonClick += (s, e) => e.Cancel = assignmentListEditor.Controls.Count == 1;
        }

        /// <summary>The rows as they stand, top to bottom.</summary>
        public AssignmentConfiguration Configuration => new AssignmentConfiguration
        {
            Assignments = assignmentListEditor.RowContentControls.Cast<AssignmentRowEditorControl>()
                .Select(r => new AssignmentConfiguration.Assignment { TargetVariable = r.Lvalue, Expression = r.Rvalue }).ToArray()
        };

        public void Bind(AssignmentConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            this.variableSpace = variableSpace;
            this.modules = modules;
            // A null configuration and a null Assignments array are both treated as no
            // assignments.
            foreach (var assignment in configOrNull?.Assignments ?? new AssignmentConfiguration.Assignment[0])
                assignmentListEditor.Controls.Add(CreateRow(assignment));
            // For example, a step with no assignments ends up with exactly one blank row.
            if (assignmentListEditor.Controls.Count == 0)
                assignmentListEditor.Controls.Add(CreateRow(null));
        }

        private AssignmentRowEditorControl CreateRow(AssignmentConfiguration.Assignment assignmentOrNull)
        {
            var row = new AssignmentRowEditorControl();
            row.SetVariableSpace(variableSpace, modules);
            // With no assignment, both sides are set to null.
            row.Lvalue = assignmentOrNull?.TargetVariable;
            row.Rvalue = assignmentOrNull?.Expression;
            return row;
        }

        public override void SetEditable(bool isEditable)
        {
            assignmentListEditor.Enabled = isEditable;
            // The base method also disables the OK button, and the removed grid, when the form is
            // not editable.
            base.SetEditable(isEditable);
        }
    }
}
