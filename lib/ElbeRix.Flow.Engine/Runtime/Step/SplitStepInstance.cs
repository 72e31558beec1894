using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A split as the run passes it: this run goes on by the continuation; the spawns are the
    /// tracks the listener starts beside it. Without a continuation this run ends here.
    /// </summary>
    public class SplitStepInstance : WorkflowStepInstance
    {
        public SplitStepInstance(SplitStep step)
            : base(step)
        {
        }

        public override WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets)
        {
            return ((SplitStep)Step).ContinuationConnectionOrNull?.Target;
        }
    }
}
