/*
 * Edits one grid column's settings in place. Bind copies a Column's source, output name, include
 * flag and display configuration into the child controls, then hooks change handlers that write
 * each edit straight back to that Column object. The display picker offers one prebuilt
 * configuration per column type, reusing the column's existing configuration for its own type.
 * Changing the source rebuilds those choices and resets the output name. Picking a choice raises
 * ConfigurationChanged, and the arrow buttons only raise MoveUp or MoveDown for the owner to act
 * on. Bind must run before any user edit, because every handler dereferences the bound column.
 */
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.GridEditor
{
    public partial class GridColumnEditorControl : UserControl
    {
        /// <summary>
        /// ComboBox entry; ToString supplies the text shown in the list, and a null configuration
        /// stands for not showing the column.
        /// </summary>
        private class PreMadeConfiguration
        {
            public PreMadeConfiguration(string name, ColumnConfiguration configurationOrNull)
            {
                Name = name;
                ConfigurationOrNull = configurationOrNull;
            }

            public override string ToString()
            {
                return Name;
            }

            public string Name { get; }
            public ColumnConfiguration ConfigurationOrNull { get; }
        }

        private string[] languageCodes;
        private string defaultLanguage;
        private IVariableSpace sourceColumns;
        private PreMadeConfiguration[] preMadeConfigurations;
        private ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.Column column;

        public GridColumnEditorControl()
        {
            InitializeComponent();
        }

        public event EventHandler ConfigurationChanged;
        public event EventHandler MoveUp;
        public event EventHandler MoveDown;

        public void Bind(ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.Column column, IVariableSpace sourceColumns, IEnumerable<string> languageCodes, string defaultLanguage)
        {
            this.languageCodes = languageCodes.ToArray();
            this.defaultLanguage = defaultLanguage;
            this.sourceColumns = sourceColumns;
            this.column = column;

            sourcePicker.Bind(sourceColumns, column.SourceColumn, true);

            outputNameTextBox.Text = column.OutputName;
            includeCheckbox.Checked = column.IncludeInOutput;

            preMadeConfigurations = PreMakeConfigurations(column.ConfigurationOrNull).ToArray();

            confTypePicker.Items.Clear();
            confTypePicker.Items.AddRange(preMadeConfigurations);
            // Matches by reference. This works because PreMakeConfigurations reuses the column's
            // own configuration instance, and a null configuration matches "Don't Show" when that
            // entry exists.
            var premade = preMadeConfigurations.FirstOrDefault(c => c.ConfigurationOrNull == column.ConfigurationOrNull);
            confTypePicker.SelectedItem = premade;

            // Subscribed after the initial values are set, so filling the controls does not write
            // back to the column or raise ConfigurationChanged.
            includeCheckbox.CheckedChanged += IncludeCheckbox_CheckedChanged;
            sourcePicker.VariableReferenceChanged += SourcePicker_VariableReferenceChanged;
            confTypePicker.SelectedIndexChanged += ConfTypePicker_SelectedIndexChanged;
            outputNameTextBox.TextChanged += OutputNameTextBox_TextChanged;

            if (confTypePicker.SelectedItem == null)
            {
                // Fires the selection handler, so an unmatched configuration is replaced by the
                // first choice and ConfigurationChanged is raised.
                confTypePicker.SelectedIndex = 0;
            }
            
            if (IsDateConfiguration)
            {
                confTypePicker.Enabled = false;
            }
        }

        public ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.Column Column
        {
            get { return column; }
        }

        private bool IsDateConfiguration
        {
            get
            {
                var textConfig = column.ConfigurationOrNull as TextColumnConfiguration;
                return textConfig?.IsDateColumn ?? false;
            }
        }

        private void IncludeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            column.IncludeInOutput = includeCheckbox.Checked;
        }

        private void OutputNameTextBox_TextChanged(object sender, EventArgs e)
        {
            column.OutputName = outputNameTextBox.Text;
        }

        private void SetDefaultOutputName()
        {
            // Dots become underscores; a usage printing as "Order.Total" gives "Order_Total". The
            // TextChanged handler then stores it on the column.
            outputNameTextBox.Text = SourceVariableUsageOrNull?.ToString().Replace(".", "_") ?? "";
        }

        private void SourcePicker_VariableReferenceChanged(object sender, EventArgs e)
        {
            SetDefaultOutputName();
            
            column.SourceColumn = (DesignerVariableUsage)sourcePicker.VariableUsage;

            confTypePicker.Items.Clear();
            preMadeConfigurations = PreMakeConfigurations(column.ConfigurationOrNull).ToArray();
            confTypePicker.Items.AddRange(preMadeConfigurations);
            if (IsDateConfiguration)
            {
                // Picks the Text entry, which reuses the existing date configuration, so a date
                // column keeps its settings after a source change.
                confTypePicker.SelectedIndex = preMadeConfigurations.ToList().FindIndex(c => c.ConfigurationOrNull is TextColumnConfiguration);
            }
            else
            {
                // Index 0 is "Don't Show" when source columns exist, otherwise "Text".
                confTypePicker.SelectedIndex = 0;
            }
        }

        private void ConfTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes the choice to the column before notifying, so listeners see the new
            // configuration.
            column.ConfigurationOrNull = (confTypePicker.SelectedItem as PreMadeConfiguration)?.ConfigurationOrNull;
            ConfigurationChanged?.Invoke(this, new EventArgs());

            if (column.ConfigurationOrNull == null)
            {
                SetDefaultOutputName();
                
                outputNameTextBox.Enabled = false;
                return;
            }

            outputNameTextBox.Enabled = true;
        }

        private VariableUsage SourceVariableUsageOrNull
        {
            get
            {
                return sourcePicker.VariableUsage;
            }
        }

        private WorkflowVariable SourceVariableOrNull
        {
            get
            {
                if (SourceVariableUsageOrNull == null)
                { 
                    return null; 
                }
                // Returns null when the usage cannot be found in the current source columns,
                // instead of resolving it.
                if (SourceVariableUsageOrNull.CanResolveVariable(sourceColumns) is false)
                { 
                    return null; 
                }
                return SourceVariableUsageOrNull.ResolveVariable(sourceColumns);
            }
        }

        /// <summary>
        /// The iterator is lazy, and callers materialise it with ToArray. The entries then stay the
        /// same objects until the array is rebuilt, so switching away from a type and back returns
        /// the same configuration. Each new configuration is titled with the source variable's name
        /// for every language code, or "column" when no source resolves.
        /// </summary>
        private IEnumerable<PreMadeConfiguration> PreMakeConfigurations(ColumnConfiguration existing)
        {
            var columnTitle = SourceVariableOrNull?.Name ?? "column";
            var title = new DesignerLocalizedString(languageCodes, l => columnTitle);
            if (sourceColumns.Any())
            {
                yield return new PreMadeConfiguration("Don't Show", null);
            }

            yield return new PreMadeConfiguration("Text", existing as TextColumnConfiguration ?? new TextColumnConfiguration { Title = title, IsEditable = false });
            yield return new PreMadeConfiguration("Numeric", existing as NumericColumnConfiguration ?? new NumericColumnConfiguration { Title = title });
            yield return new PreMadeConfiguration("Computed", existing as ComputedColumnConfiguration ?? new ComputedColumnConfiguration { Title = title });
            yield return new PreMadeConfiguration("Value List", existing as ValueListColumnConfiguration ?? new ValueListColumnConfiguration { Title = title });
            yield return new PreMadeConfiguration("Checkbox", existing as CheckboxColumnConfiguration ?? new CheckboxColumnConfiguration { Title = title });
        }

        /// <summary>
        /// Only raises the event; the owner reorders the controls.
        /// </summary>
        private void UpButton_Click(object sender, EventArgs e)
        {
            MoveUp?.Invoke(this, new EventArgs());
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            MoveDown?.Invoke(this, new EventArgs());
        }
    }
}
