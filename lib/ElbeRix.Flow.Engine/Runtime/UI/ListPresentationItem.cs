namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A read-only list a user step shows.
    /// </summary>
    public class ListPresentationItem
    {
        public string Prompt { get; set; }

        public string Source { get; set; }
    }
}
