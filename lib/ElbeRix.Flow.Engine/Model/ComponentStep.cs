/*
 * Models a step that calls a component by its identifier. The parameters expression and the target
 * variable name are stored as given, without null checks, and every instance this step creates is
 * scripted.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Runs a component (ComponentId) with the parameters the ParametersExpression gives and
    /// keeps its output in TargetVariableName.
    /// </summary>
    public class ComponentStep : SingleConnectionStep
    {
        public ComponentStep(Guid componentId, Guid identity, string parametersExpression, string targetVariableName, Workflow workflow, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            ComponentId = componentId;
            ParametersExpression = parametersExpression;
            TargetVariableName = targetVariableName;
        }

        public Guid ComponentId { get; }
        public string ParametersExpression { get; }
        public string TargetVariableName { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Only the target is listed as used; variables read by ParametersExpression are not,
            // and a null TargetVariableName is yielded as null.
            yield return TargetVariableName;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ScriptedStepInstance(this);
        }
    }
}
