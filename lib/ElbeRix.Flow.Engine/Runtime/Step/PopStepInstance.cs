using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// The run leaving an included workflow's frame.
    /// </summary>
    public class PopStepInstance : ForwardingStepInstance
    {
        public PopStepInstance(PopStep step)
            : base(step)
        {
        }
    }
}
