using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when the debugged run moves on to the canvas tab with the given key.
    /// </summary>
    public class PubSubTestBenchSwitchDebugToAnotherCanvas
    {
        public PubSubTestBenchSwitchDebugToAnotherCanvas(Guid flowCanvasKey)
        {
            FlowCanvasKey = flowCanvasKey;
        }

        public Guid FlowCanvasKey { get; }
    }
}
