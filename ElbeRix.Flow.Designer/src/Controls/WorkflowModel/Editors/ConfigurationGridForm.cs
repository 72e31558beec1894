using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Interfaces;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Base of the step editor dialogs that show a configuration in a property grid. The grid edits
    /// the object handed to ShowConfiguration; callers hand in a copy, so Cancel leaves the step's
    /// own configuration untouched. OK is only available while the form is editable.
    /// </summary>
    public class ConfigurationGridForm : Form, IRealignableForm, IEditableEditorForm
    {
        protected readonly PropertyGrid propertyGrid;
        protected readonly FlowLayoutPanel buttonPanel;
        protected readonly Button okButton;
        protected readonly Button cancelButton;

        public ConfigurationGridForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(480, 420);
            Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point);

            propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.Alphabetical };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 33, Padding = new Padding(4) };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);

            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(propertyGrid);
            Controls.Add(buttonPanel);
        }

        protected void ShowConfiguration(object configuration)
        {
            propertyGrid.SelectedObject = configuration;
        }

        public virtual void SetEditable(bool isEditable)
        {
            propertyGrid.Enabled = isEditable;
            okButton.Enabled = isEditable;
        }

        public Point FormLocationPoint()
        {
            return Location;
        }
    }
}
