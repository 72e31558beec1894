/*
 * Configures a step that calls a component asset identified by ComponentId, passing
 * ParametersExpression and storing the result under TargetVariableName. FindProblems and GetOutput
 * both look the component up in the supplied components dictionary. FindProblems type-checks the
 * parameters against the component's declared parameter type, and GetOutput gives the target
 * variable the component's declared result type. An unknown component gives a blocker from
 * FindProblems and no output from GetOutput.
 */
using System;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using System.Collections.Generic;
using System.Drawing;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Properties;
using System.Xml.Serialization;
using ElbeRix.Flow.Connector.Designer;
using Newtonsoft.Json;
using System.Linq;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;



namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class ComponentUsageConfiguration : IStepConfiguration
    {
        /// <summary>
        /// A new step starts with the display name "Component" and the parameters text "{}".
        /// </summary>
        public string ComponentName { get; set; } = "Component";
        public string TargetVariableName { get; set; }
        public string ParametersExpression { get; set; } = "{}";
        public Guid ComponentId { get; set; }
        public Color ComponentColor { get; set; }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            List<WorkflowProblem> problems = new List<WorkflowProblem>();

            // A missing target name is collected as a blocker, but the component checks still run,
            // so several problems can be reported together.
            if (string.IsNullOrEmpty(TargetVariableName))
            {
                problems.AddRange(WorkflowProblem.Blocker("No target variable name specified.", step).Yield());
            }
            // Only return a blocker when also blocked in the runtime
            // It could be assigned if this is the step that assigns it;
            // we can't really know if another step may assign to the target variable name.
            // If we are sure this step is the assigning one, the blocker will remain as it is impossible to have the same name twice.
            else if (!string.IsNullOrEmpty(TargetVariableName) && suitcaseVariableNames.Contains(TargetVariableName))
                return WorkflowProblem.Blocker("Assigning output variable to '" + TargetVariableName + "' is not allowed as it is set by a local data resource", step)
                    .Yield();

            // A component that is found is checked for being committed and for the type of its
            // parameters, while an unknown id gives only the "not found" blocker.
            if (components.TryGetValue(ComponentId, out var component))
            {
                // An uncommitted component is reported as a blocker, yet the parameter check below
                // still runs.
                if (!component.LatestCommittedVersionId.HasValue)
                    problems.AddRange(WorkflowProblem.Blocker("Component is not committed", step).Yield());

                // A component without a ParameterType is checked against the type written "{}".
                var pt = ExpressionParser.Instance.ParseType(component.ParameterType ?? "{}");
                var tt = TypeChecker.Check(pt).Type;
                var exp = ExpressionParser.Instance.ParseExpression(ParametersExpression);
                
                // The parameters expression is checked against the component's parameter type as
                // the expected type, and each type error becomes a problem attached to this step.
                problems.AddRange(TypeChecker.Check(exp, new VariableSpaceEnvironment(variableSpace, modules), modules, tt).Errors
                    .Select(e => e.Item.ToWorkflowProblem(step)));
            }
            else
            {
                problems.AddRange(WorkflowProblem.Blocker("Component not found.", step).Yield());
            }

            // This list can hold several blockers at once, for example a missing target, an
            // uncommitted component and parameter type errors.
            return problems;
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // A step whose component is unknown, or whose target name is empty, adds no variables.
            if (components.TryGetValue(ComponentId, out var component))
            {
                if (!string.IsNullOrEmpty(TargetVariableName))
                {
                    // The output variable's type comes from the component's declared result type
                    // and not from anything computed on this step.
                    var pt = ExpressionParser.Instance.ParseType(component.ResultType);
                    var tt = TypeChecker.Check(pt).Type;

                    return new WorkflowVariableCollection(tt.ToVariable(TargetVariableName));
                }
                else return WorkflowVariableCollection.Empty();

            }
            else return WorkflowVariableCollection.Empty();
        }

    }
}
