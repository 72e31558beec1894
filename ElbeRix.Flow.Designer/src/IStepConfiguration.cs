/*
 * Step configuration used in workflow analysis. It takes the step, the variable space, the
 * connectors, the script modules and the components keyed by Guid, then computes the step's output
 * variables and reports its problems. FindProblems also receives the suitcase variable names and a
 * flag telling whether the workflow is a subworkflow.
 */
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer
{
    internal interface IStepConfiguration
    {
        WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace,
            IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<System.Guid, Asset> components);

        IEnumerable<WorkflowProblem> FindProblems(
            ImageItem step,
            IVariableSpace variableSpace,
            IConnectorProvider connectorProvider,
            IEnvironment<IModule<Symbol>> modules, 
            IReadOnlyDictionary<System.Guid, Asset> components,
            HashSet<string> suitcaseVariableNames,
            bool isSubworkflow);
    }
}
