namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The runtime small header as shown in a user step.
    /// </summary>
    public class HeaderItem
    {
        public string Text { get; set; }
    }
}
