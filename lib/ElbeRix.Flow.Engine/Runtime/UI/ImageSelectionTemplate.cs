namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// How the pictures of an image selection are chosen.
    /// </summary>
    public class ImageSelectionTemplate
    {
        public bool MultiSelect { get; set; }
    }
}
