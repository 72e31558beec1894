/*
 * Edits a grid tester cell in place. SetEditValue stores the GridCell and loads it into a
 * GridTesterEditor control. GetEditedValue reads the control back and writes the result into the
 * stored cell by cell type. The conversion hook hands the grid the GridCell object itself.
 * ShowControl refuses to open the editor for cells whose type is not editable. The
 * updateInputAcceptable callback is shared with the control and invoked after each load and read,
 * so the caller can recheck the input whenever a value moves in or out.
 */
using System;
using DevAge.ComponentModel;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using GridCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridCell;
using CheckboxCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.CheckboxCell;
using ComputedCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.ComputedCell;
using NumericCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.NumericCell;
using TextCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.TextCell;
using ValueListCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.ValueListCell;
using ValueListEntry = ElbeRix.Flow.Engine.Runtime.UI.Grid.ValueListEntry;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid
{
    class GridTesterCellEditor : EditorControlBase
    {
        private readonly Action updateInputAcceptable;
        /// <summary>
        /// The cell last passed to SetEditValue; GetEditedValue writes into it and ShowControl
        /// checks it, and a null edit value leaves the previous cell in place.
        /// </summary>
        private GridCell cell;

        public GridTesterCellEditor(
            Type pType,
            Action updateInputAcceptable)
            : base(pType)
        {
            this.updateInputAcceptable = updateInputAcceptable;
            ((GridTesterEditor) this.Control).UpdateInputAcceptable = this.updateInputAcceptable;
        }

        protected override void OnConvertingObjectToValue(ConvertingObjectEventArgs e)
        {
            // Returns the stored GridCell itself as the converted value instead of converting the
            // object, and marks the conversion as done.
            e.Value = this.cell;
            e.ConvertingStatus = ConvertingStatus.Completed;
            base.OnConvertingObjectToValue(e);
        }

        public override object GetEditedValue()
        {
            if (!(this.Control is GridTesterEditor editor))
            {
                //Invariant violated
                return null;
            }
            var value = editor.GetValue();
            // The control's value is written into the stored cell according to its type before the
            // caller sees it.
            SetValue(this.cell, value);
            this.updateInputAcceptable.Invoke();
            return value;
        }

        public override void SetEditValue(object editValue)
        {
            if (editValue != null)
            {
                this.cell = editValue as GridCell;
                (this.Control as GridTesterEditor)?.SetValue(editValue as GridCell);
            }
            // This runs even for a null edit value, so the callback fires on every load.
            this.updateInputAcceptable.Invoke();
        }

        protected override void ShowControl(System.Windows.Forms.Control editorControl)
        {
            // A cell whose type is not editable, including every ComputedCell, ends editing at
            // once so the control is never shown.
            if (this.cell != null &&
                !IsColumnEditable(this.cell))
            {
                this.EditCellContext.EndEdit(true);
                return;
            }
            base.ShowControl(editorControl);
        }
        
        protected override System.Windows.Forms.Control CreateControl()
        {
            return new GridTesterEditor(this.updateInputAcceptable);
        }
        
        /// <summary>
        /// Typed characters are not forwarded to the control, so a keypress that starts an edit
        /// does not change the value.
        /// </summary>
        protected override void OnSendCharToEditor(char key) { /* Do nothing here*/ }

        private static void SetValue(GridCell cell, object value)
        {
            switch (cell)
            {
                case TextCell textCell:
                    textCell.Value = value.ToString();
                    break;
                // Computed cells are left unchanged; no value is set on them here.
                case ComputedCell _:
                    break;
                case ValueListCell valueListCell:
                    valueListCell.SelectedEntryOrNull = value as ValueListEntry;
                    break;
                case CheckboxCell checkboxCell:
                    checkboxCell.Value = (bool)value;
                    break;
                case NumericCell numericCell:
                    // The value's text is parsed under the current culture: "12.5" gives 12.5 in a
                    // culture that uses a point for decimals, while "abc" fails and clears the
                    // value to null.
                    numericCell.Value = decimal.TryParse(value.ToString(), out var val)
                        ? val
                        : (decimal?) null;
                    break;
                default:
                    // Any cell type not listed above has no way to take a value.
                    throw new NotSupportedException();
            }
        }

        private static bool IsColumnEditable(GridCell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return textCell.IsEditable;
                case ValueListCell editableListCell:
                    return editableListCell.IsEditable;
                case CheckboxCell checkboxCell:
                    return checkboxCell.IsEditable;
                case NumericCell numericCell:
                    return numericCell.IsEditable;
                default:
                    // ComputedCell and any other type land here and are treated as read-only.
                    return false;
            }
        }
    }
}
