using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A run holding at a join until its parallel tracks let it continue.
    /// </summary>
    public class JoinStepInstance : WorkflowStepInstance
    {
        public JoinStepInstance(JoinStep step)
            : base(step)
        {
        }

        public override bool WaitsForUser => true;
    }
}
