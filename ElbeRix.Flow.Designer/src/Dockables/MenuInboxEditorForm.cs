/*
 * Shows a three-column grid of language, title and description, plus a list of workflow sieves
 * that can only be shortened. Bind pulls the inbox's title, description, icon string, background
 * colour index and sieves from the presenter by inbox identifier and fills the controls. After the
 * dialog closes, Title, Description and Items read the edited state back, while IconStringName and
 * BackgroundColorIndex return just what Bind loaded. Title and Description share Collect, and the
 * two differ only in the grid column it reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits an inbox of a menu: its title and description in each language, and which of its
    /// workflow sieves it keeps. The icon and background colour are carried over unchanged.
    /// </summary>
    public class MenuInboxEditorForm : Form
    {
        private readonly DataGridView textGrid;
        private readonly ListBox itemsListBox;

        public MenuInboxEditorForm()
        {
            Text = "Inbox";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 380);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            textGrid = new DataGridView
            {
                Location = new Point(12, 12),
                Size = new Size(496, 170),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White
            };
            textGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Language", HeaderText = "Language", ReadOnly = true, FillWeight = 20 });
            textGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Title", HeaderText = "Title", FillWeight = 35 });
            textGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Description", HeaderText = "Description", FillWeight = 45 });

            var itemsLabel = new Label { Text = "Workflows", Location = new Point(12, 190), AutoSize = true };
            itemsListBox = new ListBox { Location = new Point(12, 212), Size = new Size(400, 120) };
            var removeButton = new Button { Text = "Remove", Location = new Point(422, 212), Size = new Size(86, 30) };
            // Only the selected entry is removed, and with nothing selected the click does
            // nothing; this dialog offers no way to add sieves.
            removeButton.Click += (s, e) =>
            {
                if (itemsListBox.SelectedItem is SieveItem item)
                {
                    itemsListBox.Items.Remove(item);
                }
            };

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(328, 340), Size = new Size(86, 30) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(422, 340), Size = new Size(86, 30) };
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { textGrid, itemsLabel, itemsListBox, removeButton, okButton, cancelButton });
        }

        /// <summary>
        /// Returns the sieves still in the list, in their listed order, as a fresh list on each
        /// read.
        /// </summary>
        public List<SharedInboxWorkflowSieve> Items => itemsListBox.Items.Cast<SieveItem>().Select(i => i.Sieve).ToList();

        /// <summary>
        /// Column 1 holds the title and column 2 the description.
        /// </summary>
        public SharedMultilanguageString Title => Collect(1);

        public SharedMultilanguageString Description => Collect(2);

        /// <summary>
        /// Set only by Bind from the presenter, so the caller can write them back unchanged.
        /// </summary>
        public string IconStringName { get; private set; }

        public int BackgroundColorIndex { get; private set; }

        /// <summary>
        /// Loads the inbox from the menu presenter; one text row per language, the primary one
        /// first.
        /// </summary>
        public Task Bind(IEnumerable<string> languageCodes, string primaryLanguageCode, MenuConfigurationMainPresenter presenter, Guid inboxIdentifier)
        {
            // A missing title or description counts as having no translations.
            var title = presenter.GetInboxConfigTitle(inboxIdentifier)?.Translations ?? new List<SharedTranslation>();
            var description = presenter.GetInboxConfigDescription(inboxIdentifier)?.Translations ?? new List<SharedTranslation>();
            IconStringName = presenter.GetInboxConfigIconString(inboxIdentifier);
            BackgroundColorIndex = presenter.GetInboxConfigBackgroundColorIndex(inboxIdentifier);

            // The primary code comes first, then the other given codes, then codes found only in
            // the title, then codes found only in the description. Nulls are dropped and each
            // duplicate stays at its first place. For example, languages [en] with primary en,
            // title [en, fr] and description [nl] give rows en, fr, nl.
            var codes = (languageCodes ?? Enumerable.Empty<string>())
                .OrderByDescending(c => c == primaryLanguageCode)
                .Concat(title.Select(t => t.LanguageCode))
                .Concat(description.Select(t => t.LanguageCode))
                .Where(c => c != null)
                .Distinct();

            textGrid.Rows.Clear();
            foreach (var code in codes)
            {
                // Title and description are looked up separately, so a language may have one
                // filled and the other empty.
                textGrid.Rows.Add(code,
                    title.FirstOrDefault(t => t.LanguageCode == code)?.Value ?? string.Empty,
                    description.FirstOrDefault(t => t.LanguageCode == code)?.Value ?? string.Empty);
            }

            itemsListBox.Items.Clear();
            // A null sieve collection leaves the list empty.
            foreach (var sieve in presenter.GetInboxConfigItems(inboxIdentifier) ?? Enumerable.Empty<SharedInboxWorkflowSieve>())
            {
                itemsListBox.Items.Add(new SieveItem(sieve));
            }

            // All the work runs synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }

        private SharedMultilanguageString Collect(int column)
        {
            var result = new SharedMultilanguageString();
            foreach (DataGridViewRow row in textGrid.Rows)
            {
                var value = row.Cells[column].Value as string;
                // Empty cells are left out, so a language with a title but no description appears
                // in Title only.
                if (!string.IsNullOrEmpty(value))
                {
                    result.Translations.Add(new SharedTranslation((string)row.Cells[0].Value, value));
                }
            }

            return result;
        }

        private sealed class SieveItem
        {
            public SieveItem(SharedInboxWorkflowSieve sieve)
            {
                Sieve = sieve;
            }

            public SharedInboxWorkflowSieve Sieve { get; }

            /// <summary>
            /// The list box displays each sieve through this text: its type and its workflow
            /// identity.
            /// </summary>
            public override string ToString() => Sieve.Type + ": " + Sieve.WorkflowIdentity;
        }
    }
}
