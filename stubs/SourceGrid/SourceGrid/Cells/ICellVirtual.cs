// Stand-in for SourceGrid.Cells.ICellVirtual: a cell's view, model and editor.
namespace SourceGrid.Cells
{
    public interface ICellVirtual
    {
        Views.IView View { get; set; }
        Models.ModelContainer Model { get; set; }
        Editors.EditorBase Editor { get; set; }
    }
}
