// Stand-in for SourceGrid.Cells.Header: a column header cell showing its caption.
namespace SourceGrid.Cells
{
    public class Header : Virtual.CellVirtual
    {
        public Header(object value)
        {
            Model = new Models.ModelContainer { ValueModel = new Models.ValueModel(value) };
            View = new Views.Cell { BackColor = System.Drawing.SystemColors.Control };
        }
    }
}
