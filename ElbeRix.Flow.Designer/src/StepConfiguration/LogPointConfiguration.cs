/*
 * Configures a log point step by a name and a list of variable usages. It declares no output
 * variables, and validation reports one blocker whatever is configured, so the step never passes
 * validation.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Icons;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.StepConfiguration {
    [Serializable]
    public class LogPointConfiguration : IStepConfiguration {
        public string Name { get; set; }
        public List<DesignerVariableUsage> Variables { get; set; }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components) {
            return WorkflowVariableCollection.Empty();
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false) {
            // The blocker is yielded without reading Name or Variables, so their values are never
            // checked here.
            yield return WorkflowProblem.Blocker("Offline applications are not yet supported.", step);
        }
    }
}
