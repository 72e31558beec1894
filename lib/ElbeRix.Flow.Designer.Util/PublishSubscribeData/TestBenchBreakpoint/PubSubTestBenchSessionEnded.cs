namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint
{
    /// <summary>
    /// Published when the test bench (debug) session ends.
    /// </summary>
    public class PubSubTestBenchSessionEnded
    {
    }
}
