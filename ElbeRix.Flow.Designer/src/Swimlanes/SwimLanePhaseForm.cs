using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// A small borderless editor for the name of a swimlane phase, opened with its top centre at
    /// AnchorPoint. Save is raised when the user accepts the name; Escape closes without saving.
    /// </summary>
    public class SwimLanePhaseForm : Form
    {
        private readonly TextBox nameTextBox;
        private readonly Button saveButton;

        public event EventHandler Save;

        public Point AnchorPoint { get; set; }

        public string PhaseName => nameTextBox.Text;

        public SwimLanePhaseForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            Text = "Phase";
            ClientSize = new Size(260, 40);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            nameTextBox = new TextBox { Location = new Point(8, 8), Width = 170 };
            saveButton = new Button { Text = "Save", Location = new Point(184, 7), Size = new Size(68, 26) };
            saveButton.Click += (s, e) => OnSave();
            AcceptButton = saveButton;

            Controls.Add(nameTextBox);
            Controls.Add(saveButton);
        }

        public void Bind(string phaseName)
        {
            nameTextBox.Text = phaseName ?? string.Empty;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Location = new Point(AnchorPoint.X - Width / 2, AnchorPoint.Y);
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

        private void OnSave()
        {
            Save?.Invoke(this, EventArgs.Empty);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
