using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when the user asks the debugged run on the canvas tab with the given key to run on to the next breakpoint.
    /// </summary>
    public class PubSubTestBenchForwardInvoked
    {
        public PubSubTestBenchForwardInvoked(Guid flowCanvasKey)
        {
            FlowCanvasKey = flowCanvasKey;
        }

        public Guid FlowCanvasKey { get; }
    }
}
