/*
 * A fixed-size dialog with three check boxes and OK/Cancel for a workflow's runtime flags. The
 * caller calls Bind to fill the boxes and store the workflow type and app reference, may call
 * SetEditable to lock them, shows the dialog, and then reads the flags. The flags come straight
 * from the check boxes, so they reflect whatever state the boxes were left in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Cloud;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// The runtime options of the workflow open in the editor: whether it keeps its tables in SQLite
    /// and whether the user may go back or pause. The values are read back after OK.
    /// </summary>
    public class ExecutionOptionsForm : Form
    {
        private readonly CheckBox useSQLiteTablesCheckBox = new CheckBox { Text = "Use SQLite tables", AutoSize = true, Location = new Point(12, 12) };
        private readonly CheckBox preventUserGoBackCheckBox = new CheckBox { Text = "Prevent the user from going back", AutoSize = true, Location = new Point(12, 38) };
        private readonly CheckBox preventUserToPauseCheckBox = new CheckBox { Text = "Prevent the user from pausing", AutoSize = true, Location = new Point(12, 64) };
        /// <summary>
        /// When the form is shown modally, clicking this button closes it with an OK result; Cancel
        /// does the same with a Cancel result.
        /// </summary>
        private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(186, 100) };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(267, 100) };

        public ExecutionOptionsForm()
        {
            Text = "Runtime Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(354, 135);
            Controls.AddRange(new Control[] { useSQLiteTablesCheckBox, preventUserGoBackCheckBox, preventUserToPauseCheckBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Set only by Bind and never shown on the form; they are kept so the caller can read them
        /// back together with the flags.
        /// </summary>
        public ServerObjectType WorkflowType { get; private set; }

        public FlowAppReference AppReference { get; private set; }

        /// <summary>
        /// No copy is kept: each flag is read from its check box at the time of the call.
        /// </summary>
        public bool UseSQLiteTables => useSQLiteTablesCheckBox.Checked;

        public bool PreventUserGoBack => preventUserGoBackCheckBox.Checked;

        public bool PreventUserToPause => preventUserToPauseCheckBox.Checked;

        /// <summary>
        /// Call before showing the dialog; until then all three flags are false and WorkflowType
        /// and AppReference hold their default values.
        /// </summary>
        public void Bind(ServerObjectType workflowType, FlowAppReference appReference, bool useSQLiteTables, bool preventUserGoBack, bool preventUserToPause)
        {
            WorkflowType = workflowType;
            AppReference = appReference;
            useSQLiteTablesCheckBox.Checked = useSQLiteTables;
            preventUserGoBackCheckBox.Checked = preventUserGoBack;
            preventUserToPauseCheckBox.Checked = preventUserToPause;
        }

        /// <summary>
        /// A read-only workflow shows its options without letting them change.
        /// </summary>
        public void SetEditable(bool isEditable)
        {
            useSQLiteTablesCheckBox.Enabled = isEditable;
            preventUserGoBackCheckBox.Enabled = isEditable;
            preventUserToPauseCheckBox.Enabled = isEditable;
            // With OK disabled, the user leaves through Cancel or the close box, so a read-only
            // view does not end with an OK result from the button.
            okButton.Enabled = isEditable;
        }
    }
}
