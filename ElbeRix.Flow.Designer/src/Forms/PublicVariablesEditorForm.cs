/*
 * Builds the public-variables editor in code: a scrolling top-down panel of
 * PublicVariableRowControl rows plus Add, OK and Cancel buttons. Bind stores the language codes
 * and default language and replaces all rows with one per given description. Every new row,
 * whether from Bind or Add, gets the same settings and event hooks. Each change a row reports, and
 * each add, reruns UpdateOkButton. PublicPropertyDescriptions reads the result back from the rows
 * in panel order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the public variables of a workflow, one row each: name, type and title per language.
    /// OK is enabled while every row has a valid name and no name is used twice.
    /// </summary>
    public class PublicVariablesEditorForm : Form
    {
        private readonly FlowLayoutPanel rowsPanel = new FlowLayoutPanel { Location = new Point(12, 12), Size = new Size(560, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BorderStyle = BorderStyle.FixedSingle };
        private readonly Button addButton = new Button { Text = "Add Variable", Location = new Point(12, 322), Width = 100, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(416, 322), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(497, 322), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        /// <summary>
        /// Starts empty, so a row added before Bind gets no language codes.
        /// </summary>
        private IEnumerable<string> languageCodes = Enumerable.Empty<string>();
        private string defaultLanguageCode;

        public PublicVariablesEditorForm()
        {
            Text = "Public Variables";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(584, 357);
            Controls.AddRange(new Control[] { rowsPanel, addButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            addButton.Click += (sender, e) =>
            {
                // A new row starts with an empty name and the Text type, and the OK state is
                // recomputed right after.
                AddRow(new SharedPublicPropertyDescription { VariableName = string.Empty, ValueType = SharedValueType.Text });
                UpdateOkButton();
            };
        }

        public void Bind(List<SharedPublicPropertyDescription> publicProperties, IEnumerable<string> languageCodes, string defaultLanguageCode)
        {
            // Copied to a list so each row gets the same finished sequence rather than re-running
            // the caller's; null becomes an empty list, as a null property list does below.
            this.languageCodes = languageCodes?.ToList() ?? new List<string>();
            this.defaultLanguageCode = defaultLanguageCode;
            // Old rows are removed first, so calling Bind twice does not duplicate rows.
            rowsPanel.Controls.Clear();
            foreach (var property in publicProperties ?? new List<SharedPublicPropertyDescription>())
            {
                AddRow(property);
            }
            UpdateOkButton();
        }

        /// <summary>
        /// The variables as the rows now show them, in row order.
        /// </summary>
        public IEnumerable<SharedPublicPropertyDescription> PublicPropertyDescriptions =>
            rowsPanel.Controls.OfType<PublicVariableRowControl>().Select(r => r.PublicPropertyDescription).ToList();

        private void AddRow(SharedPublicPropertyDescription property)
        {
            var row = new PublicVariableRowControl();
            row.Bind(property, languageCodes, defaultLanguageCode, true);
            // The row's width leaves room for the panel's vertical scroll bar plus a small margin.
            row.Width = rowsPanel.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 6;
            row.AcceptableChanged += (sender, e) => UpdateOkButton();
            // A delete also recomputes the OK state.
            row.DeleteClick += (sender, e) => UpdateOkButton();
            rowsPanel.Controls.Add(row);
        }

        private void UpdateOkButton()
        {
            var rows = rowsPanel.Controls.OfType<PublicVariableRowControl>().ToList();
            var names = rows.Select(r => r.PublicPropertyDescription.VariableName).ToList();
            // OK needs every row acceptable and no name used twice, compared ordinally: rows named
            // "a" and "A" pass, two rows named "a" disable OK, and with no rows at all OK is
            // enabled.
            okButton.Enabled = rows.All(r => r.IsAcceptable) && names.Distinct(StringComparer.Ordinal).Count() == names.Count;
        }
    }
}
