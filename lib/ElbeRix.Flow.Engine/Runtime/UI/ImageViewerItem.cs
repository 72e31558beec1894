namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A picture a user step shows from an address.
    /// </summary>
    public class ImageViewerItem
    {
        public string Uri { get; set; }
    }
}
