/*
 * Drag source for the layout editor: it maps drag data ids to instructions and supplies a unique
 * name for each variable type.
 */
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.StepConfiguration.User;

namespace ElbeRix.Flow.Designer.Layout
{
    public interface ILayoutEditorControlDragSource
    {
        InstructionBase InstructionForDragData(string dataId);

        string GetUniqueName(WorkflowVariable.VariableType type);
    }
}
