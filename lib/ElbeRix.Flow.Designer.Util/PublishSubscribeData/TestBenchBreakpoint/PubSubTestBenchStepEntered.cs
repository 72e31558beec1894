using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when the debugged run enters a step on the canvas tab with the given key; tells whether it is a user task.
    /// </summary>
    public class PubSubTestBenchStepEntered
    {
        public PubSubTestBenchStepEntered(Guid flowCanvasKey, bool isUserTask)
        {
            FlowCanvasKey = flowCanvasKey;
            IsUserTask = isUserTask;
        }

        public Guid FlowCanvasKey { get; }

        public bool IsUserTask { get; }
    }
}
