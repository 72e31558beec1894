/*
 * A fixed tool-window form edits a swimlane's name and colour. The colour lives only as the colour
 * button's BackColor, which SelectedColor reads back. Bind fills both fields, OnLoad places the
 * form from AnchorPoint, and Save or Escape end it with OK or Cancel.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// A small borderless editor for a swimlane's name and colour, opened with its left edge at
    /// AnchorPoint and centred on it vertically. Save is raised when the user accepts; Escape closes
    /// without saving.
    /// </summary>
    public class SwimLaneForm : Form
    {
        private readonly TextBox nameTextBox;
        private readonly Button colorButton;
        private readonly Button saveButton;

        public event EventHandler Save;

        public Point AnchorPoint { get; set; }

        public string SwimlaneName => nameTextBox.Text;

        public Color SelectedColor => colorButton.BackColor;

        public SwimLaneForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // KeyPreview lets the form's OnKeyDown see Escape even while the text box has focus.
            KeyPreview = true;
            Text = "Swimlane";
            ClientSize = new Size(300, 40);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            nameTextBox = new TextBox { Location = new Point(8, 8), Width = 170 };
            colorButton = new Button { Location = new Point(184, 7), Size = new Size(34, 26), FlatStyle = FlatStyle.Flat };
            saveButton = new Button { Text = "Save", Location = new Point(224, 7), Size = new Size(68, 26) };
            colorButton.Click += (s, e) => PickColor();
            saveButton.Click += (s, e) => OnSave();
            // With Save as the AcceptButton, Enter in the name box saves.
            AcceptButton = saveButton;

            Controls.Add(nameTextBox);
            Controls.Add(colorButton);
            Controls.Add(saveButton);
        }

        public void SetIsEditable(bool isEditable)
        {
            // ReadOnly rather than disabled keeps the name readable and selectable when editing is
            // off.
            nameTextBox.ReadOnly = !isEditable;
            colorButton.Enabled = isEditable;
            saveButton.Enabled = isEditable;
        }

        /// <summary>
        /// Shows the swimlane's current name and colour. The workflow identifier is not needed to
        /// edit these two values.
        /// </summary>
        public Task Bind(Swimlane swimlane, Guid? workflowIdentifier)
        {
            // A null name shows as an empty box.
            nameTextBox.Text = swimlane.Name ?? string.Empty;
            colorButton.BackColor = swimlane.BackColor;
            // Nothing here awaits, so the task is complete at once.
            return Task.CompletedTask;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Half the height is subtracted so that the anchor sits at mid-height: with
            // AnchorPoint (100, 200) and a Height of 60, the form's top-left is (100, 170).
            Location = new Point(AnchorPoint.X, AnchorPoint.Y - Height / 2);
            // Selecting all lets typing replace the current name at once.
            nameTextBox.SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            base.OnKeyDown(e);
        }

        private void PickColor()
        {
            using (var dialog = new ColorDialog { Color = colorButton.BackColor })
            {
                // The button colour changes only on OK; cancelling the picker keeps the previous
                // colour.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    colorButton.BackColor = dialog.Color;
            }
        }

        private void OnSave()
        {
            // Save is raised before closing, so handlers can still read SwimlaneName and
            // SelectedColor while the form is open.
            Save?.Invoke(this, EventArgs.Empty);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
