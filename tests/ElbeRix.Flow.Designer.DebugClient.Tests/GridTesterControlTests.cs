/*
 * Drives a GridTesterControl over a three-column order grid and checks the GridItem it was built
 * from: added rows, typed values, rejected edits and row selection. The nested Tester reaches the
 * private buttons and the protected mouse handler by reflection. It adds one to each data row
 * index to get the grid row.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid;
using ElbeRix.Flow.Engine.Runtime.UI.Grid;
using SourceGrid;
using Xunit;
using GridItem = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridItem;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class GridTesterControlTests
    {
        private class Tester : GridTesterControl
        {
            public Tester(GridItem item, Action check) : base(item, check)
            {
                // Set to null before any test presses buttonRemove, so removing a row runs with no
                // delete question message set.
                dataGrid.DeleteQuestionMessage = null;
            }

            public SourceGrid.DataGrid Grid => dataGrid;

            /// <summary>
            /// The name must match a private instance field of GridTesterControl exactly; otherwise
            /// GetField returns null and GetValue throws a NullReferenceException.
            /// </summary>
            public void Press(string button) =>
                TesterControlTests.Click((Button)typeof(GridTesterControl).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this));

            /// <summary>Edits the cell at the data row and column by typing text into the grid's editor.</summary>
            public bool Type(int row, int column, string text)
            {
                // Data rows start at grid row 1, so data row 0 is grid row 1. A cell that refuses
                // editing makes the method return false without touching the editor.
                if (!Grid.BeginEdit(new Position(row + 1, column)))
                    return false;
                // Single throws unless exactly one GridTesterEditor with exactly one TextBox is
                // among the grid's child controls.
                Grid.Controls.OfType<GridTesterEditor>().Single().Controls.OfType<TextBox>().Single().Text = text;
                return Grid.EndEdit(false);
            }

            public void MouseDownOn(int row, int column)
            {
                var rect = Grid.GetCellRectangle(new Position(row + 1, column));
                // Calls the protected Control.OnMouseDown directly, with a left click two pixels
                // inside the cell's top-left corner so the point lies within the cell.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, rect.X + 2, rect.Y + 2, 0) });
            }
        }

        /// <summary>
        /// Total is a ComputedCell that always yields "n/a"; multiSelect defaults to false, which
        /// the selection test relies on.
        /// </summary>
        private static GridItem Orders(bool multiSelect = false) => new GridItem(new[]
        {
            new GridColumn("Article", () => new TextCell()),
            new GridColumn("Quantity", () => new NumericCell()),
            new GridColumn("Total", () => new ComputedCell(() => "n/a")),
        }, multiSelect) { AllowAdd = true, AllowDelete = true, IsSelectable = true, Prompt = "Order lines" };

        [Fact]
        public void GridTakesNewRowsAndTypedValues()
        {
            var item = Orders();
            var checks = 0;
            var grid = new Tester(item, () => checks++);

            grid.Press("buttonAdd");
            Assert.True(grid.Type(0, 0, "Bolt"));
            Assert.True(grid.Type(0, 1, "12"));

            var row = item.Rows.VisibleRows.Single();
            Assert.Equal("Bolt", ((TextCell)row[0]).Value);
            Assert.Equal(12m, ((NumericCell)row[1]).Value);
            Assert.True(checks > 0);
            Assert.Equal("Order lines", grid.Prompt);
        }

        [Fact]
        public void BadNumbersClearTheCellAndComputedCellsCannotBeEdited()
        {
            var item = Orders();
            var grid = new Tester(item, () => { });
            grid.Press("buttonAdd");
            var row = item.Rows.VisibleRows.Single();
            ((NumericCell)row[1]).Value = 5;

            // "five" is not a number, so the test expects the earlier value 5 to be cleared to
            // null rather than kept.
            grid.Type(0, 1, "five");
            Assert.Null(((NumericCell)row[1]).Value);

            // Grid position (1, 2) is data row 0 in the computed Total column.
            Assert.False(grid.Grid.BeginEdit(new Position(1, 2)));
            Assert.Empty(grid.Grid.Controls.OfType<GridTesterEditor>().Where(e => e.Visible));
        }

        [Fact]
        public void ClickingARowTogglesItsSelectionAndRemoveDeletesIt()
        {
            var item = Orders();
            var grid = new Tester(item, () => { });
            grid.Press("buttonAdd");
            grid.Press("buttonAdd");
            var rows = item.Rows.VisibleRows.ToList();

            grid.MouseDownOn(1, 2);
            Assert.Equal(new[] { rows[1] }, item.Rows.SelectedRows);
            // With multiSelect false, clicking another row replaces the selection, and clicking
            // the selected row again clears it.
            grid.MouseDownOn(0, 2);
            Assert.Equal(new[] { rows[0] }, item.Rows.SelectedRows);
            grid.MouseDownOn(0, 2);
            Assert.Empty(item.Rows.SelectedRows);

            grid.MouseDownOn(1, 2);
            grid.Press("buttonRemove");
            Assert.Equal(new[] { rows[0] }, item.Rows.VisibleRows);
        }
    }
}
