// Stand-in for SourceGrid.DataGrid: a grid bound to a DevAge IBoundList, drawing one row per item and
// editing cells through the column's cell editor.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevAge.ComponentModel;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Virtual;

namespace SourceGrid
{
    public class DataGrid : UserControl
    {
        private IBoundList dataSource;
        private EditorBase activeEditor;
        private bool autoStretch;

        public DataGrid()
        {
            Columns = new DataGridColumns(this);
            Rows = new DataGridRows(this);
            Selection = new Selection();
            Controller = new ControllerContainer();
            // This stub creates the horizontal scroll bar hidden and never shows it, and
            // AutoScrollMinSize has no width. Columns past the client width are therefore clipped,
            // and column positions ignore horizontal scrolling. SourceGrid itself scrolls
            // horizontally.
            HScrollBar = new HScrollBar { Visible = false, Dock = DockStyle.Bottom };
            Controls.Add(HScrollBar);
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
        }

        public DataGridColumns Columns { get; }
        public DataGridRows Rows { get; }
        public Selection Selection { get; }
        public HScrollBar HScrollBar { get; }
        /// <summary>The behaviours added to the grid.</summary>
        public ControllerContainer Controller { get; }

        public int FixedRows { get; set; } = 1;
        public bool EnableSort { get; set; }
        /// <summary>When set, the Delete key removes the selected rows.</summary>
        public bool DeleteRowsWithDeleteKey { get; set; } = true;

        /// <summary>Raised after the rows were sorted by a click on a column header.</summary>
        public event SortRangeRowsEventHandler SortedRangeRows;
        public string DeleteQuestionMessage { get; set; }
        /// <summary>
        /// This stub stores SelectionMode but never reads it, so a click always selects whole rows.
        /// In SourceGrid the Cell mode selects single cells.
        /// </summary>
        public GridSelectionMode SelectionMode { get; set; } = GridSelectionMode.Cell;
        public string ToolTipText { get; set; }

        /// <summary>The cell under the mouse at the last click.</summary>
        public Position MouseCellPosition { get; private set; } = Position.Empty;

        public IBoundList DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource != null)
                    dataSource.ListChanged -= OnListChanged;
                dataSource = value;
                if (dataSource != null)
                    dataSource.ListChanged += OnListChanged;
                Rows.Reset();
                Selection.ResetSelection();
                if (dataSource != null && Columns.Count == 0)
                    CreateColumns();
                UpdateLayout();
            }
        }

        /// <summary>The data source items of the selected rows; setting it selects the rows of those items (null clears).</summary>
        public object[] SelectedDataRows
        {
            get => Selection.SelectedRows.Select(Rows.IndexToDataSourceIndex).Where(i => i >= 0).Select(i => dataSource[i]).ToArray();
            set
            {
                var rows = value == null || dataSource == null
                    ? Enumerable.Empty<int>()
                    : value.Select(item => dataSource.IndexOf(item)).Where(i => i >= 0).Select(Rows.DataSourceIndexToGridRowIndex).ToList();
                Selection.SelectRows(rows);
                Invalidate();
            }
        }

        /// <summary>One column per item property of the data source: a header with its name and a cell reading its value.</summary>
        private void CreateColumns()
        {
            foreach (PropertyDescriptor property in dataSource.GetItemProperties())
            {
                if (!property.IsBrowsable)
                    continue;
                var dataCell = new CellVirtual { Model = new ModelContainer { ValueModel = new DataGridValueModel() } };
                Columns.Add(new DataGridColumn(this, property, new Header(property.DisplayName), dataCell));
            }
            StretchColumns();
        }

        /// <summary>Sizes the scrollable area to the rows and repaints.</summary>
        internal void UpdateLayout()
        {
            AutoScrollMinSize = new Size(0, Rows.GetTop(Rows.Count));
            Invalidate();
        }

        /// <summary>Scrolls the position's row into view.</summary>
        public void ShowCell(Position position, bool expandToMerged)
        {
            // This stub ignores expandToMerged, since it has no spanned cells. It also only
            // scrolls vertically, while SourceGrid also scrolls the column into view horizontally.
            if (position.Row < FixedRows || position.Row >= RowCount || !Rows.IsRowVisible(position.Row))
                return;
            var top = Rows.GetTop(position.Row);
            var header = Rows.GetTop(FixedRows);
            var scroll = -AutoScrollPosition.Y;
            if (top - header < scroll)
                scroll = top - header;
            else if (top + Rows.GetHeight(position.Row) > scroll + ClientSize.Height)
                scroll = top + Rows.GetHeight(position.Row) - ClientSize.Height;
            AutoScrollPosition = new Point(0, Math.Max(scroll, 0));
            Invalidate();
        }

        /// <summary>When set, the visible columns share the client width.</summary>
        public bool AutoStretchColumnsToFitWidth
        {
            get => autoStretch;
            set
            {
                autoStretch = value;
                StretchColumns();
            }
        }

        public int RowCount => Rows.Count;

        private void OnListChanged(object sender, ListChangedEventArgs e) => UpdateLayout();

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            StretchColumns();
        }

        private void StretchColumns()
        {
            if (!autoStretch)
                return;
            var visible = Columns.Where(c => c.Visible).ToList();
            if (visible.Count == 0 || ClientSize.Width <= 0)
                return;
            var width = ClientSize.Width / visible.Count;
            visible.ForEach(c => c.Width = Math.Max(width, 1));
            Invalidate();
        }

        public Rectangle GetCellRectangle(Position position)
        {
            var x = 0;
            for (var c = 0; c < position.Column && c < Columns.Count; c++)
                if (Columns[c].Visible)
                    x += Columns[c].Width;
            var width = position.Column >= 0 && position.Column < Columns.Count ? Columns[position.Column].Width : 0;
            var top = Rows.GetTop(position.Row) + (position.Row < FixedRows ? 0 : AutoScrollPosition.Y);
            return new Rectangle(x, top, width, Rows.GetHeight(position.Row));
        }

        public Position PositionAtPoint(Point point)
        {
            if (point.Y < 0)
                return Position.Empty;
            var row = -1;
            for (var r = 0; r < RowCount; r++)
            {
                var top = Rows.GetTop(r) + (r < FixedRows ? 0 : AutoScrollPosition.Y);
                var height = Rows.GetHeight(r);
                if (height > 0 && point.Y >= top && point.Y < top + height && (r < FixedRows || point.Y >= Rows.GetTop(FixedRows)))
                {
                    row = r;
                    break;
                }
            }
            if (row < 0)
                return Position.Empty;
            var x = 0;
            for (var c = 0; c < Columns.Count; c++)
            {
                if (!Columns[c].Visible)
                    continue;
                if (point.X >= x && point.X < x + Columns[c].Width)
                    return new Position(row, c);
                x += Columns[c].Width;
            }
            return Position.Empty;
        }

        public CellContext GetCellContext(Position position)
        {
            return new CellContext(this, position, Columns[position.Column].GetDataCell(position.Row));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Data rows first, then the fixed header rows over them, so scrolled rows pass under the header.
            for (var pass = 0; pass < 2; pass++)
            {
                for (var row = pass == 0 ? FixedRows : 0; row < (pass == 0 ? RowCount : FixedRows); row++)
                {
                    if (!Rows.IsRowVisible(row))
                        continue;
                    var item = Rows.IndexToDataSourceRow(row);
                    for (var col = 0; col < Columns.Count; col++)
                    {
                        var column = Columns[col];
                        if (!column.Visible)
                            continue;
                        var context = GetCellContext(new Position(row, col));
                        var rect = GetCellRectangle(context.Position);
                        if (rect.Bottom < 0 || rect.Top > ClientSize.Height)
                            continue;
                        var view = context.Cell?.View;
                        if (view != null && row >= FixedRows)
                            view = column.Conditions.FirstOrDefault(c => c.Evaluate(column, row, item))?.ApplyCondition(view) ?? view;
                        view?.DrawCell(context, e.Graphics, rect);
                        if (row >= FixedRows && Selection.IsSelectedRow(row))
                        {
                            if (Selection.BackColor.A > 0)
                                using (var brush = new SolidBrush(Color.FromArgb(60, Selection.BackColor)))
                                    e.Graphics.FillRectangle(brush, rect);
                            else
                                using (var pen = new Pen(SystemColors.Highlight))
                                {
                                    e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right - 1, rect.Top);
                                    e.Graphics.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
                                }
                        }
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            var position = PositionAtPoint(e.Location);
            MouseCellPosition = position;
            EndEdit(false);
            if (position.Row < FixedRows)
            {
                if (position.Row >= 0)
                    SortByColumn(position.Column);
                return;
            }
            Selection.SelectRow(position.Row, (ModifierKeys & Keys.Control) == Keys.Control, position.Column);
            Invalidate();
            var editor = Columns[position.Column].GetDataCell(position.Row)?.Editor;
            if (editor != null && (editor.EditableMode & EditableMode.SingleClick) != 0)
                BeginEdit(position);
        }

        private int sortColumn = -1;
        private bool sortAscending;

        /// <summary>With sorting enabled, sorts the rows by the column, the other way round on a second click.</summary>
        private void SortByColumn(int column)
        {
            var property = column >= 0 && column < Columns.Count ? Columns[column].PropertyColumn : null;
            if (!EnableSort || dataSource == null || property == null)
                return;
            sortAscending = column != sortColumn || !sortAscending;
            sortColumn = column;
            dataSource.ApplySort(new ListSortDescriptionCollection(new[]
            {
                new ListSortDescription(property, sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending)
            }));
            SortedRangeRows?.Invoke(this, new SortRangeRowsEventArgs(column, sortAscending));
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete && DeleteRowsWithDeleteKey && activeEditor == null)
                DeleteSelectedRows();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            activeEditor?.SendChar(e.KeyChar);
        }

        /// <summary>Opens the cell's editor at the position; false when the cell cannot be edited.</summary>
        public bool BeginEdit(Position position)
        {
            EndEdit(false);
            if (dataSource != null && !dataSource.AllowEdit)
                return false;
            var context = GetCellContext(position);
            var editor = context.Cell?.Editor;
            if (editor == null)
                return false;
            activeEditor = editor;
            if (editor is EditorControlBase controlEditor)
                controlEditor.Control.Leave -= OnEditorLeave;
            var started = editor.InternalStartEdit(context);
            if (!started)
            {
                activeEditor = null;
                return false;
            }
            if (editor is EditorControlBase ce)
                ce.Control.Leave += OnEditorLeave;
            return true;
        }

        private void OnEditorLeave(object sender, EventArgs e) => EndEdit(false);

        /// <summary>Closes the open editor; without cancel the edited value is kept.</summary>
        public bool EndEdit(bool cancel)
        {
            var editor = activeEditor;
            if (editor == null)
                return true;
            activeEditor = null;
            if (editor is EditorControlBase controlEditor)
                controlEditor.Control.Leave -= OnEditorLeave;
            return editor.InternalEndEdit(cancel);
        }

        /// <summary>Removes the items of the selected rows from the data source, after the delete question when one is set.</summary>
        public void DeleteSelectedRows()
        {
            if (dataSource == null || !dataSource.AllowDelete)
                return;
            var indexes = Selection.SelectedRows.Select(Rows.IndexToDataSourceIndex).Where(i => i >= 0).OrderByDescending(i => i).ToList();
            if (indexes.Count == 0)
                return;
            if (!string.IsNullOrEmpty(DeleteQuestionMessage) &&
                MessageBox.Show(this, DeleteQuestionMessage, "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            EndEdit(true);
            foreach (var index in indexes)
            {
                var row = Rows.DataSourceIndexToGridRowIndex(index);
                dataSource.RemoveAt(index);
                Selection.ShiftAfterDelete(row);
            }
            UpdateLayout();
        }
    }
}
