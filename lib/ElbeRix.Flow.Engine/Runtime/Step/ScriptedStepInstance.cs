using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step whose work is a script, run with the run's values by FlowScriptRunner: a script
    /// step keeps what its script returns in its target variable, an assignment step sets each
    /// target from its template in turn, a decision with rules leaves by the first connection whose
    /// rule holds (else by its fallback), an assertion whose rule does not hold fails the run with
    /// its error message, and an event step waits for a timer event that passes its filter. A
    /// component step fails: a run here does not hold the component's workflow.
    /// </summary>
    public class ScriptedStepInstance : WorkflowStepInstance
    {
        private WorkflowStep chosenStep;

        public ScriptedStepInstance(WorkflowStep step)
            : base(step)
        {
        }

        public override async Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            switch (Step)
            {
                case ScriptStep script:
                    var result = await FlowScriptRunner.RunAsync(script.Script, trinkets, cancellationToken);
                    return result == null ? Enumerable.Empty<NamedTrinket>() : new[] { new NamedTrinket(script.TargetVariableName, result) };
                case AssignmentStep assignment:
                    // Each assignment sees the values the ones before it set.
                    var assigned = new TrinketDictionary();
                    var values = new JoinedTrinketSpace(new[] { assigned, trinkets });
                    foreach (var item in assignment.Assignments)
                        assigned[item.TargetVariable] = item.Value.IsSingleExpression
                            ? await FlowScriptRunner.EvaluateAsync(item.Value.GetSingleExpression().Code, values)
                            : new StringTrinket(item.Value.ResolveToString(values, true));
                    return assigned.Select(a => new NamedTrinket(a.Key, a.Value)).ToList();
                case DecisionStep decision:
                    foreach (var connection in decision.RuleConnections)
                        if (await FlowScriptRunner.IsTrueAsync(connection.Rules.Expression, trinkets))
                            return Choose(connection.Target);
                    return Choose(decision.FallbackConnection?.Target);
                case AssertionStep assertion:
                    if (!await FlowScriptRunner.IsTrueAsync(assertion.Rules.Expression, trinkets))
                        throw new InvalidOperationException(assertion.ErrorMessage.Resolve(runtimeContext?.SessionContext?.LanguageCode, trinkets).IfNullOrEmpty("The assertion does not hold."));
                    return Enumerable.Empty<NamedTrinket>();
                case EventStep waiting:
                    return new[] { new NamedTrinket(waiting.Trigger.TargetVariableName, await WaitForEventAsync(waiting.Trigger, cancellationToken)) };
                default:
                    // A component step names only its component, whose workflow no run here holds.
                    throw new NotSupportedException("The component's workflow is not part of this run, so the component cannot run in it.");
            }
        }

        public override WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets)
        {
            return Step is DecisionStep ? chosenStep : base.GetNextStepOrNull(trinkets);
        }

        private IEnumerable<NamedTrinket> Choose(WorkflowStep next)
        {
            chosenStep = next;
            return Enumerable.Empty<NamedTrinket>();
        }

        /// <summary>
        /// A timer event fires after its time, with the time it fired; it is taken when the filter
        /// (which sees it under the target variable's name) holds, else the timer starts again.
        /// BTLE and scanner events come from a device, which a run here does not have.
        /// </summary>
        private static async Task<Trinket> WaitForEventAsync(EventTriggerConfiguration trigger, CancellationToken cancellationToken)
        {
            if (!(trigger.Trigger is TimerTriggerConfiguration timer))
                throw new NotSupportedException("This run has no device to wait for a " + trigger.Trigger?.GetType().Name.Replace("TriggerConfiguration", "") + " event from.");
            while (true)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(timer.Milliseconds), cancellationToken);
                var fired = new TrinketDictionary { [trigger.TargetVariableName] = new DateTimeTrinket(DateTime.Now) };
                if (trigger.Filter.Code.Trim().Length == 0 || await FlowScriptRunner.IsTrueAsync(trigger.Filter, fired))
                    return fired.Read(trigger.TargetVariableName);
            }
        }
    }
}
