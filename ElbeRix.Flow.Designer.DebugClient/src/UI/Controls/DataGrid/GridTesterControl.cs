/*
 * Edits a grid item's rows through a SourceGrid data grid. The constructor binds the item's
 * visible rows into a bound list, adds one column per item column that all share a single editable
 * cell, and wires the add and remove buttons. Rows added or deleted in the list reach the item
 * through the list's AddNew and ItemDeleted events, each followed by updateInputAcceptable and a
 * resize. Selection changes are written back to the item through SetSelection, and CalcSize sets
 * the control's height from the grid's row count.
 */
using System;
using System.Linq;
using System.Drawing;
using DevAge.ComponentModel;
using System.Windows.Forms;
using ElbeRix.Framework.Util;
using System.ComponentModel;
using ElbeRix.Flow.Engine.Runtime.UI;
using SourceGrid.Cells.Models;
using GridCell = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridCell;
using GridColumn = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridColumn;
using GridRow = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridRow;
using GridItem = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridItem;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid
{
    public class GridTesterControl : UserControl, IWantASeparatePrompt
    {
        /// <summary>
        /// The model whose rows and columns are shown; row additions, deletions and selections are
        /// written back to it.
        /// </summary>
        protected readonly GridItem gridItem;
        /// <summary>
        /// Invoked after each row addition or deletion, and also passed to the shared cell editor.
        /// </summary>
        private readonly Action updateInputAcceptable;
        private System.ComponentModel.IContainer components;
        protected SourceGrid.DataGrid dataGrid;
        private Button buttonAdd;
        private Button buttonRemove;
        private Panel panelGrid;
        
        public GridTesterControl(GridItem gridItem, Action updateInputAcceptable)
        {
            this.gridItem = gridItem;
            this.updateInputAcceptable = updateInputAcceptable;
            this.InitializeComponent();
            this.dataGrid.Font = new Font("Segoe UI", 8.25f);
            // Multi-selection is turned off only for selectable single-select items;
            // non-selectable grids keep it on.
            this.dataGrid.Selection.EnableMultiSelection = !(this.gridItem.IsSelectable && !this.gridItem.MultiSelect);
            // Horizontal scrolling is hidden; CalcSize stretches the columns to the control's
            // width instead.
            this.dataGrid.HorizontalScroll.Visible = false;
            this.dataGrid.HScrollBar.Visible = false;
            if (this.gridItem.IsSelectable)
            {
                // Only selectable items subscribe, so a non-selectable grid never writes selection
                // back to the item.
                this.dataGrid.Selection.SelectionChanged += this.OnSelectedChanged;
            }

			this.buttonAdd.Visible = this.gridItem.AllowAdd;
            this.buttonRemove.Visible = this.gridItem.AllowDelete;
            // Only visible rows are bound; AllowNew is false because rows are added through the
            // add button, whose BeginAddNew raises AddNew.
            var data = new BoundList<GridRow>(this.gridItem.Rows.VisibleRows.ToList())
            {
                AllowNew = false,
                AllowDelete = this.gridItem.AllowDelete,
                AllowEdit = true
            };
            // These handlers are the only path by which list changes reach the grid item.
            data.AddNew += this.OnDataOnAddNew;
            data.ItemDeleted += this.OnDataOnItemDeleted;
            this.buttonAdd.Click += (c, d) =>
            {
                // Commits any open edit before adding a row.
                data.EndEdit(false);
                data.BeginAddNew();
                this.CalcSize();
            };
            this.buttonRemove.Click += (c, d) =>
            {
                // Rows leave through the bound list, whose ItemDeleted handler removes each one
                // from the item.
                this.dataGrid.DeleteSelectedRows();
                this.CalcSize();
            };
            this.dataGrid.DataSource = data;
            // Clears any columns generated from the data source so that only the item's columns
            // exist, in the item's order.
            this.dataGrid.Columns.Clear();
            var cellView = new GridTesterCellView();
            // One virtual cell, view and editor are shared by every column.
            var editableCell = new SourceGrid.Cells.Virtual.CellVirtual()
            {
                View = cellView,
                Model = new ModelContainer
                {
                    ValueModel = new ValueModel()
                },
                Editor = new GridTesterCellEditor(typeof(GridCell), updateInputAcceptable)
                {
                    EditableMode = SourceGrid.EditableMode.SingleClick
                },
            };
            this.gridItem.Columns.Each((c, i) =>
            {
                // The header text and the column's title both come from the item column.
                this.dataGrid.Columns.Add(new GridTesterColumn(this.dataGrid, new SourceGrid.Cells.Header(c.Title), editableCell, c.Title));
                // Column visibility comes from the item, but the column still exists so row[Index]
                // stays aligned.
                this.dataGrid.Columns[this.dataGrid.Columns.Count - 1].Visible = c.IsVisible;
            });
            // Sizing waits for Load because rows and row height are settled by then.
            this.Load += (sender, args) => this.CalcSize();
        }

        /// <summary>
        /// Mirrors the grid's selection into the item; it runs only for selectable items because
        /// the handler is attached only for them.
        /// </summary>
        private void OnSelectedChanged(object sender, SourceGrid.RangeRegionChangedEventArgs e)
        {
            if (!gridItem.MultiSelect)
            {
                // In single-select mode the row under the mouse toggles its own selection, so
                // clicking a selected row clears it. A negative index (header or no row) is
                // ignored.
                var row = this.dataGrid.MouseCellPosition.Row;
                var index = this.dataGrid.Rows.IndexToDataSourceIndex(row);
                if (index >= 0)
                {
                    // Assumes the data source index matches the order of VisibleRows.
                    var clickedRow = this.gridItem.Rows.VisibleRows.ToArray()[index];
                    this.gridItem.Rows.SetSelection(clickedRow.Identifier, !clickedRow.IsSelected);
                }
            }
            else
            {
                // In multi-select mode every visible row's selection is set from the grid's
                // selected rows.
                this.gridItem.Rows.VisibleRows.ForEach(x =>
                    this.gridItem.Rows.SetSelection(x.Identifier, ((object[])this.dataGrid.SelectedDataRows).Contains(x)));
            }
        }
        
        /// <summary>
        /// Raised by BeginAddNew from the add button; setting NewObject makes the list insert the
        /// item's own row instead of constructing one.
        /// </summary>
        protected virtual void OnDataOnAddNew(object s, AddingNewEventArgs e)
        {
            // The new row is created by the item itself, so it receives an identifier and cells
            // for every column.
            e.NewObject = this.gridItem.AppendRow();
            this.updateInputAcceptable.Invoke();
            this.CalcSize();
        }

        /// <summary>
        /// Only GridRow items are removed from the item, by identifier; for any other item the
        /// callback and resize still run.
        /// </summary>
        protected virtual void OnDataOnItemDeleted(object s, ItemDeletedEventArgs e)
        {
            if (e.Item is GridRow row)
            {
                this.gridItem.DeleteRow(row.Identifier);
            }
            this.updateInputAcceptable.Invoke();
            this.CalcSize();
        }

        /// <summary>
        /// The prompt comes from the grid item.
        /// </summary>
        public string Prompt => this.gridItem.Prompt;

        /// <summary>
        /// Called after load, after each add or remove click, and from both list handlers, so the
        /// height follows the row count.
        /// </summary>
        protected virtual void CalcSize()
        {
            // With no columns the control collapses to zero height.
            if (this.dataGrid.Columns.Count == 0)
            {
                this.Height = 0;
            }
            else
            {
                // Data rows plus the header row, plus 25 for the button strip. Example: 3 rows at
                // height 20 give 4 * 20 + 25 = 105.
                this.Height = (this.dataGrid.Rows.Count + 1) * this.dataGrid.Rows.RowHeight + 25;
            }
            this.dataGrid.AutoStretchColumnsToFitWidth = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// FixedRows = 1 reserves the header row. Sorting is disabled, which keeps grid order
        /// matching VisibleRows, as the index lookup in OnSelectedChanged relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGrid = new SourceGrid.DataGrid();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.panelGrid = new Panel();
            this.panelGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.DeleteQuestionMessage = "Are you sure to delete all the selected rows?";
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.EnableSort = false;
            this.dataGrid.FixedRows = 1;
            this.dataGrid.Location = new Point(0, 0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.dataGrid.Size = new Size(150, 135);
            this.dataGrid.TabIndex = 0;
            this.dataGrid.TabStop = true;
            this.dataGrid.ToolTipText = "";
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonAdd.FlatAppearance.BorderSize = 0;
            this.buttonAdd.FlatStyle = FlatStyle.Flat;
            this.buttonAdd.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonAdd.Image = Resources.plus;
            this.buttonAdd.Location = new Point(95, 3);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(23, 23);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.UseVisualStyleBackColor = true;
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonRemove.FlatAppearance.BorderSize = 0;
            this.buttonRemove.FlatStyle = FlatStyle.Flat;
            this.buttonRemove.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonRemove.Image = Resources.minus;
            this.buttonRemove.Location = new Point(124, 3);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(23, 23);
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.UseVisualStyleBackColor = true;
            // 
            // panelGrid
            // 
            this.panelGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelGrid.Controls.Add(this.dataGrid);
            this.panelGrid.Location = new Point(0, 24);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new Size(150, 135);
            this.panelGrid.TabIndex = 3;
            // 
            // GridTesterControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelGrid);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Name = "GridTesterControl";
            this.Size = new Size(150, 159);
            this.panelGrid.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
