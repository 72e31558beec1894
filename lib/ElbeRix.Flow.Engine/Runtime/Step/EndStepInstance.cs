using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// The end of a run.
    /// </summary>
    public class EndStepInstance : WorkflowStepInstance
    {
        public EndStepInstance(EndStep step)
            : base(step)
        {
        }

        public EndStep EndStep => (EndStep)Step;

        /// <summary>
        /// The run's result: its return variables that have a value.
        /// </summary>
        public RecordTrinket CreateResult(ITrinketSpace trinkets)
        {
            return new RecordTrinket(EndStep.ReturnVariableNames.Where(trinkets.Contains)
                .Select(n => new KeyValuePair<string, Trinket>(n, trinkets.Read(n))));
        }

        public override WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets) => null;
    }
}
