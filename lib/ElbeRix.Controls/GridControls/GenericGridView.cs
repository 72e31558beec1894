using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.GridControls
{
    /// <summary>
    /// A full-row-select grid whose rows carry their data item of type T in the row's Tag. It styles
    /// cells while painting and raises <see cref="UserSelectionChanged"/> only for selection changes
    /// the user made with the mouse or the keyboard.
    /// </summary>
    public class GenericGridView<T> : DataGridView where T : class
    {
        private bool userInput;

        public GenericGridView()
        {
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            BackgroundColor = Color.White;
            BorderStyle = BorderStyle.None;
            CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        }

        /// <summary>Raised after the user changed the selection.</summary>
        public event Action UserSelectionChanged;

        /// <summary>The data item of the first selected row, or null when none is selected.</summary>
        public T SelectedRowDataOrNull => SelectedRowsData.FirstOrDefault();

        /// <summary>The data items of the selected rows, in row order.</summary>
        public List<T> SelectedRowsData =>
            SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => r.Tag as T).Where(t => t != null).ToList();

        protected override void OnMouseDown(MouseEventArgs e)
        {
            userInput = true;
            try { base.OnMouseDown(e); }
            finally { userInput = false; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            userInput = true;
            try { base.OnKeyDown(e); }
            finally { userInput = false; }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (userInput)
                UserSelectionChanged?.Invoke();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                ApplyCellStyles(e);
                if ((e.State & DataGridViewElementStates.Selected) != 0)
                    TryPaintSelectedCell(e);
            }
            base.OnCellPainting(e);
        }

        /// <summary>Sets the colours a data cell is painted with.</summary>
        protected virtual void ApplyCellStyles(DataGridViewCellPaintingEventArgs cellArgs)
        {
            cellArgs.CellStyle.BackColor = Color.White;
            cellArgs.CellStyle.ForeColor = Color.Black;
            cellArgs.CellStyle.SelectionBackColor = Color.FromArgb(204, 232, 255);
            cellArgs.CellStyle.SelectionForeColor = Color.Black;
        }

        /// <summary>Paints a selected data cell with its selection colours and a bottom line.</summary>
        protected virtual void TryPaintSelectedCell(DataGridViewCellPaintingEventArgs cellArgs)
        {
            cellArgs.PaintBackground(cellArgs.CellBounds, true);
            cellArgs.PaintContent(cellArgs.CellBounds);
            using (var pen = new Pen(cellArgs.CellStyle.SelectionBackColor))
                cellArgs.Graphics.DrawLine(pen, cellArgs.CellBounds.Left, cellArgs.CellBounds.Bottom - 1, cellArgs.CellBounds.Right, cellArgs.CellBounds.Bottom - 1);
            cellArgs.Handled = true;
        }
    }
}
