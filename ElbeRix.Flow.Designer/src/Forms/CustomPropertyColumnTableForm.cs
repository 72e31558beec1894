/*
 * Shows a table property's columns as lines of text. On OK, it rebuilds the property's column list
 * and its rows from the edited lines. Apply maps each new column to its old position by name, so
 * cells follow their column even when columns are reordered. RefreshColumns can rebind the form to
 * another property.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the column names of a table custom property, one per line. OK writes the columns
    /// into the property, moves each row's cells to their column's new place (cells of removed
    /// columns are dropped, new columns start empty) and raises ValueChanged.
    /// </summary>
    public class CustomPropertyColumnTableForm : Form
    {
        private readonly TextBox columnsTextBox;
        private SharedCustomProperty property;

        public CustomPropertyColumnTableForm(SharedCustomProperty property)
        {
            ClientSize = new Size(360, 280);
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            columnsTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, AcceptsReturn = true };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 33, Padding = new Padding(4) };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);
            Controls.Add(columnsTextBox);
            Controls.Add(buttonPanel);
            CancelButton = cancelButton;
            okButton.Click += (s, e) => Apply();

            RefreshColumns(property);
        }

        public event EventHandler ValueChanged;

        public void RefreshColumns(SharedCustomProperty property)
        {
            this.property = property;
            // One column name per line.
            columnsTextBox.Lines = property.ColumnArray();
        }

        private void Apply()
        {
            var oldColumns = property.ColumnArray();
            // Lines are trimmed, and blank lines and duplicates are dropped. For example, the
            // lines " A", "", "B" and "A" give the columns A and B.
            var newColumns = columnsTextBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).Distinct().ToArray();
            // The order counts. If the columns are the same in the same order, nothing is written
            // and ValueChanged is not raised.
            if (oldColumns.SequenceEqual(newColumns))
            {
                return;
            }

            // Each new column takes the cell its name had before. For example, old columns A, B,
            // C, new columns C, A, D and row 1, 2, 3 give 3, 1 and an empty cell.
            var rows = property.ValueAs2DStrings()
                .Select(row => newColumns.Select(c =>
                {
                    var index = Array.IndexOf(oldColumns, c);
                    // Null rows, and rows shorter than the old column index, give empty cells.
                    return index >= 0 && row != null && index < row.Length ? row[index] : string.Empty;
                }).ToArray())
                .ToArray();

            property.SetColumns(newColumns);
            // A table with no rows is stored as null rather than as an empty array.
            property.SetValueFrom2DStrings(rows.Length == 0 ? null : rows);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
