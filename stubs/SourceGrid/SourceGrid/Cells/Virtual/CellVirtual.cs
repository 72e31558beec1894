// Stand-in for SourceGrid.Cells.Virtual.CellVirtual: a cell template shared by many grid positions.
namespace SourceGrid.Cells.Virtual
{
    public class CellVirtual : ICellVirtual
    {
        public Views.IView View { get; set; } = new Views.Cell();
        public Models.ModelContainer Model { get; set; } = new Models.ModelContainer { ValueModel = new Models.ValueModel() };
        public Editors.EditorBase Editor { get; set; }
    }
}
