/*
 * Shows a two-column grid with one row per language code, where only the title text can be edited.
 * Bind fills the rows from a multilanguage string and the menu's languages. After the dialog
 * closes, CategoryTitle reads the grid back into a new multilanguage string. Bind must run before
 * the form is shown; otherwise the grid has no rows and CategoryTitle is empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the title of a menu category in each language of the menu, the primary language
    /// first.
    /// </summary>
    public class MenuCategoryEditorForm : Form
    {
        private readonly DataGridView titleGrid;

        public MenuCategoryEditorForm()
        {
            Text = "Category";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 240);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            // Users can neither add nor remove rows, so the rows Bind creates are exactly the
            // languages CategoryTitle can return.
            titleGrid = new DataGridView
            {
                Location = new Point(12, 12),
                Size = new Size(376, 176),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White
            };
            // Column 0 holds the language code and is read-only; CategoryTitle reads the code back
            // from it for each translation.
            titleGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Language", HeaderText = "Language", ReadOnly = true, FillWeight = 30 });
            titleGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Title", HeaderText = "Title", FillWeight = 70 });

            // Each button closes the dialog with its DialogResult, and AcceptButton and
            // CancelButton map Enter and Escape onto them.
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(208, 198), Size = new Size(86, 30) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(302, 198), Size = new Size(86, 30) };
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { titleGrid, okButton, cancelButton });
        }

        /// <summary>
        /// One row per language; a language without a translation starts empty.
        /// </summary>
        public void Bind(SharedMultilanguageString title, IEnumerable<string> languageCodes, string primaryLanguageCode)
        {
            var translations = title?.Translations ?? new List<SharedTranslation>();
            // The primary code comes first, since true sorts above false and the other codes keep
            // their order. Codes found only in the translations follow, nulls are dropped and each
            // duplicate stays at its first place. For example, languages [en, de] with primary de
            // and translations [fr] give rows de, en, fr.
            var codes = (languageCodes ?? Enumerable.Empty<string>())
                .OrderByDescending(c => c == primaryLanguageCode)
                .Concat(translations.Select(t => t.LanguageCode))
                .Where(c => c != null)
                .Distinct();

            // Clearing first makes a repeated Bind replace the rows instead of appending to them.
            titleGrid.Rows.Clear();
            foreach (var code in codes)
            {
                // The first translation with a matching code supplies the value; a code with none
                // gets an empty cell.
                titleGrid.Rows.Add(code, translations.FirstOrDefault(t => t.LanguageCode == code)?.Value ?? string.Empty);
            }
        }

        /// <summary>
        /// The translations as edited; empty ones are left out.
        /// </summary>
        public SharedMultilanguageString CategoryTitle
        {
            get
            {
                // Each read builds a new object from what the grid holds at that moment.
                var result = new SharedMultilanguageString();
                foreach (DataGridViewRow row in titleGrid.Rows)
                {
                    var value = row.Cells[1].Value as string;
                    // Null or empty cells are skipped, so clearing a title removes that language
                    // from the result.
                    if (!string.IsNullOrEmpty(value))
                    {
                        result.Translations.Add(new SharedTranslation((string)row.Cells[0].Value, value));
                    }
                }

                return result;
            }
        }
    }
}
