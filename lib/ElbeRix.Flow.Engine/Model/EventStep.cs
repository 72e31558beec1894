using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Waits for an event (a BTLE value, a timer, a scan) that passes the filter and keeps it in
    /// the trigger's target variable.
    /// </summary>
    public class EventStep : SingleConnectionStep
    {
        public EventStep(Workflow workflow, Guid identity, EventTriggerConfiguration trigger)
            : base(workflow, identity, Enumerable.Empty<DataNode>())
        {
            Trigger = trigger;
        }

        public EventTriggerConfiguration Trigger { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            yield return Trigger.TargetVariableName;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ScriptedStepInstance(this);
        }
    }
}
