/*
 * Replaces the base dialog's property grid with a LogPointEditorControl that fills the client
 * area, and ties editability to that control and the OK button.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Dialog around the log point editor.
    /// </summary>
    public class LogPointEditorForm : ConfigurationGridForm
    {
        public LogPointEditorForm()
        {
            Controls.Remove(propertyGrid);
            Editor = new LogPointEditorControl { Dock = DockStyle.Fill };
            Controls.Add(Editor);
            Editor.BringToFront();
        }

        public LogPointEditorControl Editor { get; }

        /// <summary>
        /// Switches only the editor and OK, without calling the base.
        /// </summary>
        public override void SetEditable(bool isEditable)
        {
            Editor.Enabled = isEditable;
            okButton.Enabled = isEditable;
        }
    }
}
