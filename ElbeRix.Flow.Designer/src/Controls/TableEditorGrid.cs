/*
 * Replaces DataGridView's header click handling with a ColumnHeaderClick event, without calling
 * the base handler.
 */
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public class TableEditorGrid : DataGridView
    {
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            ColumnHeaderClick?.Invoke(this, e);
        }

        public event EventHandler<DataGridViewCellMouseEventArgs> ColumnHeaderClick;
    }
}
