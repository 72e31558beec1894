/*
 * Reports one blocker that points at the given step and returns an empty output, reading no
 * argument other than the step.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Cloud;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Connector.Designer;
using Symbol = Engine.Scripting2.Typing.Symbol;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// A retired tag step: it always reports a blocker so the item must be removed, and it adds no
    /// variables.
    /// </summary>
    [Serializable]
    public class TagConfiguration : IStepConfiguration
    {
        public DesignerLocalizedString Text { get; set; }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // Because the method is an iterator, the blocker is built only when the result is
            // enumerated, and each enumeration yields exactly one new problem.
            yield return WorkflowProblem.Blocker("Tag items are no longer supported and must be removed.", step);
        }
        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // The output is empty whatever the arguments are, including null ones, since none of
            // them are read.
            return WorkflowVariableCollection.Empty();
        }
    }
}
