using System;
using System.Linq;
using System.Windows.Forms;
using GridCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridCell;
using CheckboxCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.CheckboxCell;
using NumericCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.NumericCell;
using TextCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.TextCell;
using ValueListCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.ValueListCell;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid
{
    /// <summary>
    /// The control the grid places over a cell while it is edited: a text box for text and
    /// numbers, a check box for checkbox cells and a drop-down list for value lists.
    /// </summary>
    class GridTesterEditor : UserControl
    {
        private readonly TextBox textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
        private readonly CheckBox checkBox = new CheckBox { Dock = DockStyle.Fill };
        private readonly ComboBox comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private GridCell cell;

        public GridTesterEditor(Action updateInputAcceptable)
        {
            UpdateInputAcceptable = updateInputAcceptable;
            Controls.Add(textBox);
            Controls.Add(checkBox);
            Controls.Add(comboBox);
        }

        public Action UpdateInputAcceptable { get; set; }

        /// <summary>
        /// Shows the input control that fits the cell, filled with the cell's value.
        /// </summary>
        public void SetValue(GridCell gridCell)
        {
            cell = gridCell;
            textBox.Visible = checkBox.Visible = comboBox.Visible = false;
            switch (gridCell)
            {
                case TextCell textCell:
                    textBox.Text = textCell.Value ?? "";
                    textBox.Visible = true;
                    break;
                case NumericCell numericCell:
                    textBox.Text = numericCell.Value?.ToString() ?? "";
                    textBox.Visible = true;
                    break;
                case CheckboxCell checkboxCell:
                    checkBox.Checked = checkboxCell.Value;
                    checkBox.Visible = true;
                    break;
                case ValueListCell valueListCell:
                    comboBox.Items.Clear();
                    comboBox.Items.AddRange(valueListCell.Entries.Cast<object>().ToArray());
                    comboBox.SelectedItem = valueListCell.SelectedEntryOrNull;
                    comboBox.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// The edited value: text for text and number cells, a bool for checkboxes, the chosen
        /// entry (or null) for value lists.
        /// </summary>
        public object GetValue()
        {
            switch (cell)
            {
                case CheckboxCell _:
                    return checkBox.Checked;
                case ValueListCell _:
                    return comboBox.SelectedItem;
                default:
                    return textBox.Text;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Controls.Cast<Control>().FirstOrDefault(c => c.Visible)?.Focus();
        }
    }
}
