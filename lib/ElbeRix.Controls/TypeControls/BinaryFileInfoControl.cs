using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.TypeControls
{
    /// <summary>
    /// Picks binary files from disk: the names are shown in a read-only box, the button opens the
    /// file dialog (several files when allowed) and the owner is told the files as a
    /// List&lt;FileInfo&gt;.
    /// </summary>
    public class BinaryFileInfoControl : UserControl
    {
        private readonly TypeControlValueChanged valueChanged;
        private readonly bool allowMultiple;
        private readonly TextBox namesTextBox;
        private readonly Button browseButton;

        public BinaryFileInfoControl(TypeControlValueChanged valueChanged, bool allowMultiple)
        {
            this.valueChanged = valueChanged;
            this.allowMultiple = allowMultiple;
            browseButton = new Button { Text = "...", Dock = DockStyle.Right, Width = 24, FlatStyle = FlatStyle.Flat };
            browseButton.FlatAppearance.BorderSize = 0;
            browseButton.Click += (s, e) => Browse();
            namesTextBox = new TextBox { Dock = DockStyle.Fill, ReadOnly = true, BorderStyle = BorderStyle.None };
            Controls.Add(namesTextBox);
            Controls.Add(browseButton);
            Height = 20;
        }

        public List<FileInfo> Files { get; private set; } = new List<FileInfo>();

        private void Browse()
        {
            using (var dialog = new OpenFileDialog { Multiselect = allowMultiple, CheckFileExists = true })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                Files = dialog.FileNames.Select(f => new FileInfo(f)).ToList();
            }
            namesTextBox.Text = string.Join("; ", Files.Select(f => f.Name));
            valueChanged?.Invoke(Files, false);
        }
    }
}
