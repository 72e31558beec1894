using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A table in a user step: columns define the cells of each row; rows may be added, deleted and
    /// selected as the flags allow.
    /// </summary>
    public class GridItem
    {
        public GridItem(IEnumerable<GridColumn> columns, bool multiSelect)
        {
            Columns = columns.ToList();
            Rows = new GridRowCollection(multiSelect);
        }

        public string Prompt { get; set; }

        public IList<GridColumn> Columns { get; }

        public GridRowCollection Rows { get; }

        public bool IsSelectable { get; set; }

        public bool MultiSelect => Rows.MultiSelect;

        public bool AllowAdd { get; set; }

        public bool AllowDelete { get; set; }

        /// <summary>
        /// Adds a row at the end with a new identifier and a fresh cell for each column.
        /// </summary>
        public GridRow AppendRow()
        {
            var row = new GridRow(Guid.NewGuid(), Columns.Select(c => c.CreateCell()));
            Rows.Add(row);
            return row;
        }

        public void DeleteRow(Guid identifier)
        {
            Rows.Remove(identifier);
        }
    }
}
