// Stand-in for SourceGrid.Cells.Models: a cell's value.
namespace SourceGrid.Cells.Models
{
    public interface IValueModel
    {
        object Value { get; set; }
        object GetValue(CellContext context);
        void SetValue(CellContext context, object value);
    }

    /// <summary>One value for every position the cell is used at.</summary>
    public class ValueModel : IValueModel
    {
        public ValueModel()
        {
        }

        public ValueModel(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public virtual object GetValue(CellContext context) => Value;

        public virtual void SetValue(CellContext context, object value) => Value = value;
    }

    /// <summary>
    /// The value of a data row's item in a bound column: the column's property read from (and written
    /// to) the data source item of the cell's row.
    /// </summary>
    public class DataGridValueModel : ValueModel
    {
        public override object GetValue(CellContext context)
        {
            var item = ItemOf(context, out var column);
            return item == null || column?.PropertyColumn == null ? null : column.PropertyColumn.GetValue(item);
        }

        public override void SetValue(CellContext context, object value)
        {
            var item = ItemOf(context, out var column);
            if (item != null && column?.PropertyColumn != null && !column.PropertyColumn.IsReadOnly)
                column.PropertyColumn.SetValue(item, value);
        }

        private static object ItemOf(CellContext context, out DataGridColumn column)
        {
            column = null;
            var grid = context.Grid;
            if (grid?.DataSource == null || context.Position.Column < 0 || context.Position.Column >= grid.Columns.Count)
                return null;
            column = grid.Columns[context.Position.Column];
            var index = grid.Rows.IndexToDataSourceIndex(context.Position.Row);
            return index < 0 ? null : grid.DataSource[index];
        }
    }

    public class ModelContainer
    {
        public IValueModel ValueModel { get; set; }
    }
}
