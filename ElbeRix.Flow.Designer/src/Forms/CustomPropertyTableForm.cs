using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the rows of a table custom property in a grid with the property's columns. GetData
    /// gives the rows after editing; the caller copies them back on OK.
    /// </summary>
    public class CustomPropertyTableForm : Form
    {
        private readonly DataGridView grid;

        public CustomPropertyTableForm(SharedCustomProperty property, string[][] rows)
        {
            Text = property?.Name ?? "Table";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(600, 360);
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White
            };
            foreach (var column in property.ColumnArray())
            {
                grid.Columns.Add(column, column);
            }

            // Cells beyond the columns are dropped; missing ones stay empty.
            if (grid.Columns.Count > 0)
            {
                foreach (var row in rows ?? new string[0][])
                {
                    grid.Rows.Add((row ?? new string[0]).Take(grid.Columns.Count).Cast<object>().ToArray());
                }
            }

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 33, Padding = new Padding(4) };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);
            Controls.Add(grid);
            Controls.Add(buttonPanel);
            CancelButton = cancelButton;
            okButton.Click += (s, e) => grid.EndEdit();
        }

        /// <summary>
        /// One array of cells per row, in column order; the empty new-row line is left out.
        /// </summary>
        public string[][] GetData()
        {
            return grid.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString() ?? string.Empty).ToArray())
                .ToArray();
        }
    }
}
