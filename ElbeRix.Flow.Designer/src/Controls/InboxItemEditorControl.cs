/*
 * Edits the inbox item of a table-started workflow: the source table, its key column, localized
 * title and description templates, and the importance and timestamp expressions. Bind stores the
 * variable space, the modules and the bound usages, copies the templates, and fills the table
 * list. Changing the table refills the key list from that table's columns and points all four
 * editors at the row's variables. GetConfiguration builds a new configuration from the controls.
 * Where the table or key is unchanged it reuses the bound usage objects, and otherwise it creates
 * new ones.
 */
namespace ElbeRix.Flow.Designer.Controls
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using ElbeRix.Flow.Designer.CodeEditor;
    using ElbeRix.Flow.Designer.StepConfiguration;
    using ElbeRix.Flow.Designer.Translations;
    using ElbeRix.Flow.Designer.Util;
    using ElbeRix.Flow.Engine.Model.Variables;
    using global::Engine.Scripting2;
    using global::Engine.Scripting2.Typing;

    /// <summary>
    /// Edits the inbox item of a workflow started from a table: the source table, its key column,
    /// the localized title and description and the importance and timestamp expressions. The
    /// templates and expressions refer to the columns of the chosen table, as the step's check does.
    /// </summary>
    public class InboxItemEditorControl : UserControl
    {
        private readonly ComboBox sourceTableCombo;
        private readonly ComboBox itemKeyCombo;
        private readonly MultiLanguageStringEditorControl titleEditor;
        private readonly MultiLanguageStringEditorControl descriptionEditor;
        private readonly CodeEditorControl importanceEditor;
        private readonly CodeEditorControl timestampEditor;

        /// <summary>
        /// Empty defaults let OnSourceTableChanged run before Bind without a null check.
        /// </summary>
        private IVariableSpace variableSpace = EmptyVariableSpace.Instance;
        private IEnvironment<IModule<Symbol>> modules = EmptyEnvironment<IModule<Symbol>>.Instance;
        /// <summary>
        /// The bound usages are returned as-is from GetConfiguration when their name is still
        /// selected, so anything they hold besides the path is kept.
        /// </summary>
        private DesignerVariableUsage boundItemKey;
        private DesignerVariableUsage boundSourceTable;

        public InboxItemEditorControl()
        {
            sourceTableCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            itemKeyCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            titleEditor = new MultiLanguageStringEditorControl { Dock = DockStyle.Fill };
            descriptionEditor = new MultiLanguageStringEditorControl { Dock = DockStyle.Fill };
            importanceEditor = new CodeEditorControl { Dock = DockStyle.Fill }.ConfigureStandardBehaviour();
            timestampEditor = new CodeEditorControl { Dock = DockStyle.Fill }.ConfigureStandardBehaviour();

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, "Source table", sourceTableCombo);
            AddRow(layout, "Key column", itemKeyCombo);
            AddRow(layout, "Title", titleEditor);
            AddRow(layout, "Description", descriptionEditor);
            AddRow(layout, "Importance", importanceEditor);
            AddRow(layout, "Timestamp", timestampEditor);
            Controls.Add(layout);

            // A selection change also fires while Bind fills the list, which is why Bind calls the
            // handler itself as well.
            sourceTableCombo.SelectedIndexChanged += (s, e) => OnSourceTableChanged();
        }

        /// <summary>
        /// Shows the configuration; the localized templates are edited on copies holding exactly
        /// the given languages.
        /// </summary>
        public void Bind(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, InboxItemConfiguration configuration, string defaultLanguageCode, IEnumerable<string> languageCodes, TranslationContainer translationContainer)
        {
            this.variableSpace = variableSpace ?? EmptyVariableSpace.Instance;
            this.modules = modules ?? EmptyEnvironment<IModule<Symbol>>.Instance;
            // Kept before the combos are filled, since OnSourceTableChanged reads boundItemKey.
            boundItemKey = configuration.ItemKey;
            boundSourceTable = configuration.InboxSourceTable;

            // With no language codes the templates keep the languages they already had; see
            // WithLanguages.
            var languages = (languageCodes ?? Enumerable.Empty<string>()).ToList();
            titleEditor.SelectedLanguageCode = defaultLanguageCode;
            descriptionEditor.SelectedLanguageCode = defaultLanguageCode;
            titleEditor.MultilanguageString = WithLanguages(configuration.TitleTemplate, languages);
            descriptionEditor.MultilanguageString = WithLanguages(configuration.DescriptionTemplate, languages);
            importanceEditor.Text = configuration.ImportanceExpression ?? string.Empty;
            timestampEditor.Text = configuration.TimestampExpression ?? string.Empty;

            // Tables of the space are offered; a bound table the space does not hold is kept.
            var tables = this.variableSpace.OfType<TableVariable>().Select(t => t.Name).ToList();
            // The usage's text form serves as the table name, the same form the space's table
            // names are compared with.
            var boundTable = configuration.InboxSourceTable?.ToString();
            // A table the space lacks is still listed, so binding and then reading back does not
            // drop it.
            if (!string.IsNullOrEmpty(boundTable) && !tables.Contains(boundTable))
            {
                tables.Add(boundTable);
            }
            sourceTableCombo.Items.Clear();
            sourceTableCombo.Items.AddRange(tables.OrderBy(t => t).Cast<object>().ToArray());
            // With no bound table nothing is selected, and the editors get an empty row space.
            sourceTableCombo.SelectedItem = boundTable;
            // Called directly because setting SelectedItem raises no change when the selection
            // stays the same, for example null to null.
            OnSourceTableChanged();
        }

        /// <summary>
        /// The configuration as edited, a new object each time.
        /// </summary>
        public InboxItemConfiguration GetConfiguration()
        {
            // SelectedItem is null when nothing is chosen, and the property then comes back null.
            var table = sourceTableCombo.SelectedItem as string;
            var key = itemKeyCombo.SelectedItem as string;
            // A table typed as Table is built from its name split on dots, so "Orders.Lines"
            // becomes the path [Orders, Lines]; a new key is a one-part path with no expected
            // type.
            return new InboxItemConfiguration
            {
                InboxSourceTable = table == null ? null
                    : table == boundSourceTable?.ToString() ? boundSourceTable
                    : new DesignerVariableUsage { ExpectedType = WorkflowVariable.VariableType.Table, Path = table.Split('.').ToList() },
                ItemKey = key == null ? null
                    : key == boundItemKey?.ToString() ? boundItemKey
                    : new DesignerVariableUsage { Path = new List<string> { key } },
                TitleTemplate = titleEditor.MultilanguageString,
                DescriptionTemplate = descriptionEditor.MultilanguageString,
                ImportanceExpression = importanceEditor.Text,
                TimestampExpression = timestampEditor.Text
            };
        }

        /// <summary>
        /// The configuration's template is cloned so edits touch only the copy until
        /// GetConfiguration reads it; a null template starts as an empty one.
        /// </summary>
        private static DesignerLocalizedString WithLanguages(DesignerLocalizedString value, List<string> languages)
        {
            var copy = (value ?? new DesignerLocalizedString()).Clone();
            if (languages.Count > 0)
            {
                copy.SetLanguages(languages);
            }
            return copy;
        }

        private static void AddRow(TableLayoutPanel layout, string caption, Control editor)
        {
            // RowCount++ yields the old count, which is the index of the row being added; each row
            // is a fixed 28 pixels.
            var row = layout.RowCount++;
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            layout.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, row);
            layout.Controls.Add(editor, 1, row);
        }

        /// <summary>
        /// Offers the chosen table's columns as keys and points the editors at them.
        /// </summary>
        private void OnSourceTableChanged()
        {
            var tableName = sourceTableCombo.SelectedItem as string;
            // A table kept only because it was bound is missing from the space, so it gives an
            // empty row space with no columns.
            var table = tableName == null ? null : variableSpace.GetVariableOrNull(tableName) as TableVariable;
            var rowSpace = table?.ToVariableSubspace() ?? EmptyVariableSpace.Instance;

            var keys = rowSpace.Select(c => c.Name).ToList();
            var boundKey = boundItemKey?.ToString();
            // The bound key is always offered, even when the chosen table has no such column.
            if (!string.IsNullOrEmpty(boundKey) && !keys.Contains(boundKey))
            {
                keys.Add(boundKey);
            }
            // The key chosen before the table changed is kept if the new table has it; on the
            // first call nothing is selected, so the bound key is used.
            var selectedKey = itemKeyCombo.SelectedItem as string ?? boundKey;
            itemKeyCombo.Items.Clear();
            itemKeyCombo.Items.AddRange(keys.Cast<object>().ToArray());
            // A key missing from the new list is cleared, which makes GetConfiguration return a
            // null ItemKey.
            itemKeyCombo.SelectedItem = keys.Contains(selectedKey) ? selectedKey : null;

            // Templates and expressions are checked and completed against the row's columns, not
            // against the workflow's variables.
            titleEditor.SetVariableSpace(rowSpace, modules);
            descriptionEditor.SetVariableSpace(rowSpace, modules);
            importanceEditor.ConfigureTokenizer(rowSpace, modules);
            timestampEditor.ConfigureTokenizer(rowSpace, modules);
        }
    }
}
