/*
 * Collects a title and a server object kind for a new object. The Create button is enabled only
 * while the title holds non-whitespace text. The kind list starts with Workflow alone; callers
 * replace it with SetValidTypes before showing the dialog and afterwards read GetTitleText and
 * SelectedServerObjectType.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Interfaces;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Asks for the title and kind of a new server object. OK is only accepted with a title; the
    /// kinds offered can be narrowed with SetValidTypes.
    /// </summary>
    public class NewWorkflowForm : Form, IRealignableForm
    {
        private readonly TextBox titleTextBox;
        private readonly ComboBox typeComboBox;
        private readonly Button okButton;

        public NewWorkflowForm()
        {
            Text = "New";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 150);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            var titleLabel = new Label { Text = "Title", Location = new Point(12, 18), AutoSize = true };
            titleTextBox = new TextBox { Location = new Point(100, 14), Width = 288 };
            var typeLabel = new Label { Text = "Type", Location = new Point(12, 54), AutoSize = true };
            typeComboBox = new ComboBox { Location = new Point(100, 50), Width = 288, DropDownStyle = ComboBoxStyle.DropDownList };
            okButton = new Button { Text = "Create", DialogResult = DialogResult.OK, Location = new Point(208, 104), Size = new Size(86, 30) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(302, 104), Size = new Size(86, 30) };

            // Checked again on every edit; the button starts disabled because the box starts
            // empty.
            titleTextBox.TextChanged += (s, e) => okButton.Enabled = !string.IsNullOrWhiteSpace(titleTextBox.Text);
            okButton.Enabled = false;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { titleLabel, titleTextBox, typeLabel, typeComboBox, okButton, cancelButton });
            SetValidTypes(new[] { ServerObjectType.Workflow });
        }

        /// <summary>
        /// Unboxes the combo box selection; SetValidTypes selects the first item whenever the list
        /// has one.
        /// </summary>
        public ServerObjectType SelectedServerObjectType => (ServerObjectType)typeComboBox.SelectedItem;

        /// <summary>
        /// These four values have no control on the form and hold only what the caller sets, or
        /// their empty defaults.
        /// </summary>
        public string SelectedIconString { get; set; } = string.Empty;

        public int BackgroundColorIndex { get; set; }

        public SharedWorkflowOutputType SelectedWorkflowOutputType { get; set; } = SharedWorkflowOutputType.Empty;

        public SharedPredefinedWorkflowInput SelectedWorkflowInput { get; set; } = SharedPredefinedWorkflowInput.Empty;

        public string GetTitleText()
        {
            // Leading and trailing spaces are removed, so "  Orders " gives "Orders".
            return titleTextBox.Text.Trim();
        }

        /// <summary>
        /// Offers only the given kinds; the first one is chosen.
        /// </summary>
        public void SetValidTypes(IEnumerable<ServerObjectType> types)
        {
            typeComboBox.Items.Clear();
            // Duplicates are dropped while the order is kept, so [A, B, A] gives A then B.
            foreach (var type in types.Distinct())
            {
                typeComboBox.Items.Add(type);
            }

            // An empty list leaves nothing selected.
            if (typeComboBox.Items.Count > 0)
            {
                typeComboBox.SelectedIndex = 0;
            }

            // With a single kind there is nothing to choose, so the box is disabled but still
            // shows that kind.
            typeComboBox.Enabled = typeComboBox.Items.Count > 1;
        }

        public Point FormLocationPoint()
        {
            // No stored place: the realigner centres the dialog.
            return Point.Empty;
        }
    }
}
