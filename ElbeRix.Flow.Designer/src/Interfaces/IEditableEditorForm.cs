/*
 * Editor form that can be switched between editable and read-only.
 */
namespace ElbeRix.Flow.Designer.Interfaces
{
    public interface IEditableEditorForm
    { 
        void SetEditable(bool isEditable);
    }
}
