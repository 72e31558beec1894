using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A decision without rule branches: the run takes the fallback.
    /// </summary>
    public class DecisionStepInstance : WorkflowStepInstance
    {
        public DecisionStepInstance(DecisionStep step)
            : base(step)
        {
        }

        public override WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets)
        {
            return ((DecisionStep)Step).FallbackConnection?.Target;
        }
    }
}
