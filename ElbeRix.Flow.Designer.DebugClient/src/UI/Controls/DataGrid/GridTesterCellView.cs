/*
 * Draws a grid tester cell by choosing visual elements from the type of the cell value in the
 * drawing context. PrepareView rebuilds one shared element list for each cell. GetElements hands
 * that same list to the base view for drawing, so the list holds only what the current cell needs.
 */
using System.Collections.Generic;
using SourceGrid.Cells.Views;
using DevAge.Drawing.VisualElements;
using IWindowsControl = DevAge.Drawing.VisualElements.IVisualElement;
using ComputedCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.ComputedCell;
using ValueListCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.ValueListCell;
using CheckboxCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.CheckboxCell;
using NumericCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.NumericCell;
using TextCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.TextCell;
using CheckBox = DevAge.Drawing.VisualElements.CheckBox;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid
{
    class GridTesterCellView : Cell
    {
        /// <summary>
        /// Reused across cells and refilled by PrepareView before each draw.
        /// </summary>
        private readonly List<IWindowsControl> elements = new List<IWindowsControl>();

        protected override IEnumerable<IWindowsControl> GetElements()
        {
            return this.elements;
        }

        protected override void PrepareView(SourceGrid.CellContext context)
        {
            // Clearing keeps elements of the previously drawn cell from showing here; a value of
            // any other type leaves the list empty and the cell blank.
            this.elements.Clear();
            switch(context.Value)
            {
                case ComputedCell computedCell:
                    this.elements.Add(new Text()
                    {
                        Value = computedCell.ValueOrNull
                    });
                    break;
                case TextCell textCell:
                    this.elements.Add(new Text()
                    {
                        Value = textCell.Value
                    });
                    break;
                case ValueListCell editableListCell:
                    this.elements.Add(new Text()
                    {
                        Value = editableListCell.SelectedEntryOrNull?.DisplayText
                    });
                    // A drop-down button is added at the top right beside the selected entry's
                    // text, which is null when no entry is selected.
                    this.elements.Add(new DropDownButton()
                    {
                        AnchorArea = new DevAge.Drawing.AnchorArea(DevAge.Drawing.ContentAlignment.TopRight, false),
                    });
                    break;
                case CheckboxCell checkboxCell:
                    this.elements.Add(new CheckBox()
                    {
                        CheckBoxState = checkboxCell.Value ? DevAge.Drawing.CheckBoxState.Checked : DevAge.Drawing.CheckBoxState.Unchecked
                    });
                    break;
                case NumericCell numericCell:
                    // Numbers show their display text aligned to the middle right.
                    this.elements.Add(new Text()
                    {
                        Value = numericCell.DisplayValue,
                        AnchorArea = new DevAge.Drawing.AnchorArea(DevAge.Drawing.ContentAlignment.MiddleRight, false),
                    });
                    break;
            }
        }
    }
}
