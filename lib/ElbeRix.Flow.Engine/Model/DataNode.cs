namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A data source of a step: a single-connection step that runs before the step it feeds.
    /// </summary>
    public class DataNode
    {
        public DataNode(SingleConnectionStep step)
        {
            Step = step;
        }

        public SingleConnectionStep Step { get; }
    }
}
