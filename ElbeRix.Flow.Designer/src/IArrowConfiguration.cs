/*
 * Arrow configuration that computes its output variables from a variable space.
 */
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer
{
    interface IArrowConfiguration
    {
        WorkflowVariableCollection GetOutput(IVariableSpace variableSpace);
    }
}
