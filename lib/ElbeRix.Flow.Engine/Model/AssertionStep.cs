/*
 * Models a check step in a compiled workflow. The constructor replaces a null message or rule set
 * with empty defaults, and CreateInstance chooses the runtime instance by whether any rules are
 * set.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Rule;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Stops the run with ErrorMessage unless its rules hold; RuleSet.No always holds.
    /// </summary>
    public class AssertionStep : SingleConnectionStep
    {
        public AssertionStep(Guid identity, LocalizedTemplateString errorMessage, RuleSet rules, Workflow workflow, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            ErrorMessage = errorMessage ?? LocalizedTemplateString.Empty;
            Rules = rules ?? RuleSet.No;
        }

        public LocalizedTemplateString ErrorMessage { get; }
        public RuleSet Rules { get; }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // An empty rule set gets a ForwardingStepInstance, since there is nothing to evaluate;
            // a set with any rule gets a ScriptedStepInstance.
            return Rules.IsEmpty ? new ForwardingStepInstance(this) : new ScriptedStepInstance(this);
        }
    }
}
