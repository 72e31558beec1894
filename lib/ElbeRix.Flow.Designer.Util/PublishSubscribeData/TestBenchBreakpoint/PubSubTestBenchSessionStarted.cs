using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when a test bench (debug) session starts on the canvas tab with the given key.
    /// </summary>
    public class PubSubTestBenchSessionStarted
    {
        public PubSubTestBenchSessionStarted(Guid flowCanvasKey)
        {
            FlowCanvasKey = flowCanvasKey;
        }

        public Guid FlowCanvasKey { get; }
    }
}
