using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when the user asks the debugged run on the canvas tab with the given key to go to the next step.
    /// </summary>
    public class PubSubTestBenchNextInvoked
    {
        public PubSubTestBenchNextInvoked(Guid flowCanvasKey)
        {
            FlowCanvasKey = flowCanvasKey;
        }

        public Guid FlowCanvasKey { get; }
    }
}
