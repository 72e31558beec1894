using System.ComponentModel;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Dialog around the machine step editor. The swimlane the step sits in decides which modes
    /// the editor offers; OK is available while the form is editable, and the editor's check (which
    /// shows its own message) runs when OK is clicked, keeping the dialog open when it fails.
    /// </summary>
    internal class MachineStepEditorForm : ConfigurationGridForm
    {
        public MachineStepEditorForm()
        {
            Controls.Remove(propertyGrid);
            ClientSize = new System.Drawing.Size(760, 560);
            Editor = new MachineStepEditorControl { Dock = DockStyle.Fill };
            Controls.Add(Editor);
            Editor.BringToFront();
        }

        public MachineStepEditorControl Editor { get; }

        public string[] Languages
        {
            get => Editor.Languages;
            set => Editor.Languages = value;
        }

        public string DefaultLanguage
        {
            get => Editor.DefaultLanguage;
            set => Editor.DefaultLanguage = value;
        }

        public void SetItem(MachineTaskItem item)
        {
            Editor.Item = item;
        }

        /// <summary>
        /// Machine lanes run online only (shown as "Machine"), online and offline lanes offer their
        /// own mode only, and mixed lanes keep both.
        /// </summary>
        public void SetMode(SwimlaneMode mode)
        {
            switch (mode)
            {
                case SwimlaneMode.Machine:
                    Editor.EnableMachineMode();
                    break;
                case SwimlaneMode.Online:
                    Editor.EnableOnlineOnlyMode();
                    break;
                case SwimlaneMode.Offline:
                    Editor.EnableOfflineOnlyMode();
                    break;
            }
        }

        public override void SetEditable(bool isEditable)
        {
            Editor.IsEditable = isEditable;
            base.SetEditable(isEditable);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !Editor.IsAcceptable())
                e.Cancel = true;
            Editor.OnClosing();
            base.OnClosing(e);
        }
    }
}
