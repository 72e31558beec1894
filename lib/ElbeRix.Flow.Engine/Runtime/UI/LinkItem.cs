namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A link of a user step the user can open.
    /// </summary>
    public class LinkItem
    {
        public string LargeText { get; set; }

        public string SmallText { get; set; }

        public string Uri { get; set; }

        public string Type { get; set; }
    }
}
