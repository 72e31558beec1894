using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A connector step as the run reaches it: its task runs through the context's connector task
    /// executor with the parameters filled from the variables.
    /// </summary>
    public class MachineStepInstance : WorkflowStepInstance
    {
        public MachineStepInstance(MachineStep step)
            : base(step)
        {
        }

        public MachineStep MachineStep => (MachineStep)Step;

        /// <summary>
        /// A parameter that is one variable ("{order}") passes that value as it is; any other
        /// is passed as its filled-in text, and a variable it names must exist. The results are
        /// kept as one record in the target variable, or each under its own name when the step
        /// has no target.
        /// </summary>
        public override async Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            var arguments = new TrinketDictionary();
            foreach (var parameter in MachineStep.Parameters)
            {
                var template = parameter.Template;
                var code = template.IsSingleExpression ? template.GetSingleExpression().Code.Trim() : null;
                arguments[parameter.Name] = code != null && trinkets.Contains(code)
                    ? trinkets.Read(code)
                    : new StringTrinket(template.ResolveToString(trinkets, true));
            }

            var results = (await runtimeContext.ExecuteConnectorTaskAsync(Step.Workflow.Identity, Step.Workflow.Version, MachineStep.ConnectorTaskId,
                MachineStep.ConnectorInstanceName, arguments, cancellationToken).ConfigureAwait(false)).ToList();

            if (string.IsNullOrEmpty(MachineStep.TargetVariableName))
                return results;
            return new[] { new NamedTrinket(MachineStep.TargetVariableName, new RecordTrinket(results.Select(r => new KeyValuePair<string, Trinket>(r.Name, r.Trinket)))) };
        }
    }
}
