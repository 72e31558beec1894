using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Metadata
{
    /// <summary>
    /// One row of the package metadata panel: the name on the left, the value to its right. With
    /// allowSelectText the value is a read-only text box, so it can be selected and copied.
    /// </summary>
    public class NameAndValueLabelsSetControl : UserControl
    {
        private readonly Control valueControl;

        public Label NameLabel { get; }

        public NameAndValueLabelsSetControl(string name, string value, bool allowSelectText)
        {
            NameLabel = new Label
            {
                Text = name,
                AutoSize = false,
                Dock = DockStyle.Left,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 4, 0),
            };

            if (allowSelectText)
            {
                valueControl = new TextBox
                {
                    ReadOnly = true,
                    BorderStyle = BorderStyle.None,
                    BackColor = SystemColors.Window,
                    Dock = DockStyle.Fill,
                };
            }
            else
            {
                valueControl = new Label
                {
                    AutoSize = false,
                    AutoEllipsis = true,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                };
            }

            SetValue(value);
            Height = 24;
            // The fill control is added first so the left-docked name keeps its width.
            Controls.Add(valueControl);
            Controls.Add(NameLabel);
            SetControlsWidth(TextRenderer.MeasureText(name ?? string.Empty, NameLabel.Font).Width);
        }

        /// <summary>
        /// Sets the width of the name column; the value takes the rest of the row.
        /// </summary>
        public void SetControlsWidth(int nameWidth)
        {
            NameLabel.Width = nameWidth + NameLabel.Padding.Horizontal;
        }

        public void SetValue(string value)
        {
            valueControl.Text = value ?? string.Empty;
        }
    }
}
