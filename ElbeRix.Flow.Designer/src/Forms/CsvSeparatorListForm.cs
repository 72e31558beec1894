/*
 * Shows the five supported separators in a list box, preselects the comma and returns the selected
 * character. Double-clicking an entry or pressing OK closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms {
    /// <summary>
    /// Asks which character separates the fields of a CSV file to import.
    /// </summary>
    public class CsvSeparatorListForm : Form {
        /// <summary>
        /// One static table shared by all dialogs. The list box shows each entry's caption through
        /// ToString.
        /// </summary>
        private static readonly Separator[] Separators = {
            new Separator("Comma (,)", ','),
            new Separator("Semicolon (;)", ';'),
            new Separator("Tab", '\t'),
            new Separator("Pipe (|)", '|'),
            new Separator("Space", ' ')
        };

        private readonly ListBox separatorList;

        public CsvSeparatorListForm() {
            Text = "CSV separator";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(220, 170);

            separatorList = new ListBox { Location = new Point(10, 10), Size = new Size(200, 110), IntegralHeight = false };
            separatorList.Items.AddRange(Separators);
            // With the comma preselected, pressing OK without choosing returns a comma.
            separatorList.SelectedIndex = 0;
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(50, 135), Width = 75 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(135, 135), Width = 75 };
            // Setting DialogResult on a modal form closes it, so a double click both chooses and
            // confirms.
            separatorList.DoubleClick += (s, e) => DialogResult = DialogResult.OK;

            Controls.AddRange(new Control[] { separatorList, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The chosen separator; a comma when nothing is chosen.
        /// </summary>
        public char CsvSeparatorValue => (separatorList.SelectedItem as Separator)?.Value ?? ',';

        private sealed class Separator {
            public Separator(string caption, char value) {
                Caption = caption;
                Value = value;
            }

            public string Caption { get; }

            public char Value { get; }

            /// <summary>
            /// The list box calls this to get the text it shows.
            /// </summary>
            public override string ToString() => Caption;
        }
    }
}
